using UnityEngine;
using System.Collections.Generic;

public class DrawPhysicsLine : MonoBehaviour 
{
	private LineRenderer debugLine;
	public List<Vector3> pathPoints;
	private LineRenderer lr;
	// Use this for initialization
	void Start () 
	{
		pathPoints = new List<Vector3>();
		lr = new GameObject ("Line").AddComponent <LineRenderer>();
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	public LineRenderer InstantiateLineRenderer() 
	{
		Destroy(lr.material);  //Drop the previous path's material
		lr.material = new Material (Shader.Find("Diffuse"));  //Use diffuse shader
		lr.SetWidth(0.1f, 0.1f);              //Thickness of the line
		lr.SetColors(Color.black, Color.black);  //Set color of line
		lr.useWorldSpace = true;  //Use world space instead
		return lr;  //Return line renderer.
	}

	public List<GameObject> CalculateIntermediaryPointsForPath(NavMeshPath path) 
	{
		debugLine = InstantiateLineRenderer();
		// The line gets one vertex per path corner but is hidden; it serves as the collider
		// parent.
		debugLine.SetVertexCount(path.corners.Length);
		for (int i = 0; i < path.corners.Length; i++) {
			debugLine.SetPosition(i, path.corners[i]);
		}
		debugLine.enabled = false;
		List<GameObject> m_lineCollider = new List<GameObject>();

		// z trails i by one, so each pass casts along one segment from corner i-1 to corner i.
		int z = 0; //counter so the list will start at point 0 in the array
		for (int i =1;i< path.corners.Length;i++)
		{  



			Ray ray = new Ray (path.corners[z], path.corners[i] -path.corners [z]  );
			// A 0.1 radius sphere is swept along the segment; an object hit by several segments is
			// added more than once.
			RaycastHit[] hits = Physics.SphereCastAll (ray, 0.1f, Vector3.Distance ( path.corners[z], path.corners[i]                ), LayerMask.GetMask("ModuleBlock"));
			Debug.DrawRay (ray.origin, ray.direction,Color.black, 10f);

			foreach (RaycastHit hit in hits) 
			{
				m_lineCollider.Add (hit.transform.gameObject);
			}

			z +=1;
		}
		return m_lineCollider;
	}

	private Vector3 GetPerpPoint(Vector3 startPoint, Vector3 endPoint, float offset)
	{
		Vector3 dirPoint = (endPoint - startPoint).normalized;
		Vector3 perpDir = Vector3.Cross(dirPoint, Vector3.up);
		Vector3 midPoint = (startPoint + endPoint)/2;
        Vector3 perpPoint = midPoint + perpDir * offset;
        return perpPoint;
	}

	private GameObject addColliderToLineSegment(Vector3 startPos, Vector3 endPos)
	{
		GameObject line = new GameObject ("Collider");
		BoxCollider boxCollider = line.AddComponent<BoxCollider>();
		boxCollider.isTrigger = true;
		boxCollider.transform.parent = debugLine.transform; //so that the collider is also correct in world space when the player rotates etc.
		float lineCharLength = Vector3.Distance (startPos, endPos);
		boxCollider.size = new Vector3 (lineCharLength, 0.1f, 0.1f);
		Vector3 midPoint = (startPos + endPos)/2;
		boxCollider.transform.position = midPoint;
		// Facing a point beside the segment's middle turns the box's x axis, which holds the
		// length, along the segment.
		boxCollider.transform.LookAt (GetPerpPoint(startPos,endPos,1.0f) );

		return line;
	}


}
