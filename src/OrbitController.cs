using UnityEngine;

public class OrbitController : MonoBehaviour
{
	GameObject sun;
	public float orbitSpeed = 10f;
	// Use this for initialization
	void Start ()
	{
		// The object named "Sun" orbits the world origin; everything else orbits the tagged sun
		// around its own up axis.
		if (name != "Sun") {
			sun = GameObject.FindGameObjectWithTag ("Sun");
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (name != "Sun") {
			transform.RotateAround (sun.transform.position, transform.up, Time.deltaTime * orbitSpeed);
		} 
		else
		{
			transform.RotateAround (Vector3.zero, Vector3.up, Time.deltaTime * orbitSpeed);
		}
	}
}
