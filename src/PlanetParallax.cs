/*
 * Each frame, places this object at its starting local position, raised by YOffset times
 * YOffsetCoeficient; for example, a YOffset of 100 raises it 1 unit.
 */
using UnityEngine;

public class PlanetParallax : MonoBehaviour {


	[HideInInspector]
	public float YOffset;

	Vector3 initialPosition;

	public float YOffsetCoeficient = 0.01f;


	void Start () 
	{
		initialPosition = transform.localPosition;
	}
	
	void Update () 
	{
		transform.localPosition = new Vector3(initialPosition.x, initialPosition.y + (YOffset * YOffsetCoeficient),initialPosition.z);
	}
}
