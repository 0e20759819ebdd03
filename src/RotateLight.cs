/*
 * Spins the object about its local y axis by 0.5 degrees every physics step.
 */
using UnityEngine;

public class RotateLight : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{

	}
	
	void FixedUpdate ()
	{
		float y = transform.localRotation.eulerAngles.y;
		transform.localRotation = Quaternion.Euler (transform.localRotation.eulerAngles.x, y + 0.5f,
			transform.localRotation.eulerAngles.z);
	}
}
