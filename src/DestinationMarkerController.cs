/*
 * Places a destination marker over a target module and plays its animation, with height and facing
 * chosen by the module's name and by the wall it hangs on.
 */
using UnityEngine;

public class DestinationMarkerController : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void ShowMarker(GameObject module, Quaternion rotation)
	{
		Vector3 modulePosition = Vector3.zero;
		Quaternion moduleRotation = Quaternion.identity;
		
		switch (module.name) 
		{
		case "TeleportFloor":
			modulePosition = new Vector3(module.transform.position.x,module.transform.position.y+0.4F,module.transform.position.z);
			moduleRotation = Quaternion.Euler(-90f, 0, 0);
			break;
		case "Mirror":	
			// A Mirror takes position and rotation from its grandparent; the other types use the
			// parent, raised 1.5 units.
			modulePosition = module.transform.parent.parent.transform.position + new Vector3(0,1.5f,0);
			moduleRotation = module.transform.parent.parent.transform.rotation;
			break;
		case "Computer":
			modulePosition = module.transform.parent.transform.position + new Vector3(0,1.5f,0);
			moduleRotation = Quaternion.Euler(0, 0, 0);
			break;
		default:
			modulePosition = module.transform.parent.transform.position + new Vector3(0,1.5f,0);
			moduleRotation = Quaternion.identity;
			break;
		}
		
		GameObject wEast = Toolbox.FindParentWithName (module, "East");
		GameObject wWest = Toolbox.FindParentWithName (module, "West");
		GameObject wNorth = Toolbox.FindParentWithName (module, "North");
		GameObject wSouth = Toolbox.FindParentWithName (module, "South");

		// Inside a wall named East, West, North or South, the marker takes that wall's yaw and
		// keeps its other angles; the North/South check runs second, so it wins when both match.
		if (wEast != null || wWest != null) {
			Vector3 pRotation = moduleRotation.eulerAngles;
			pRotation.y = (wEast != null)? wEast.transform.rotation.eulerAngles.y : wWest.transform.rotation.eulerAngles.y;

			moduleRotation = Quaternion.Euler(pRotation);
		}

		if (wSouth != null || wNorth != null) {
			Vector3 pRotation = moduleRotation.eulerAngles;
			pRotation.y = (wSouth != null)? wSouth.transform.rotation.eulerAngles.y : wNorth.transform.rotation.eulerAngles.y;
			moduleRotation = Quaternion.Euler(pRotation);
		}

		this.ShowMarker (modulePosition,moduleRotation);
		
	}
	
	public void ShowMarker(Vector3 position, Quaternion rotation)
	{
		gameObject.transform.position = position;
		gameObject.transform.rotation = rotation;
		// Position and rotation are set before the animator trigger, so the playMarker animation
		// starts at the new place.
		GetComponent<Animator>().SetTrigger("playMarker");
	}

}
