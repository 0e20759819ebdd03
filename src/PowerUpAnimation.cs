/*
 * Spins the object about Y at rotationConst degrees per second; unless defined, Start picks a
 * random 20–60 speed and direction, and reverse flips it.
 */
using UnityEngine;

public class PowerUpAnimation : MonoBehaviour {

	public bool defined;
	public bool reverse;
	public float rotationConst = 30f;

	void Start () {
		
		if (!defined) {
			rotationConst = Random.Range (20f, 60f);
			
			if (Random.Range (0, 2) == 1) {
				rotationConst = rotationConst * -1;
			}
		}

		if (reverse) {
			rotationConst = rotationConst * -1;
		}
	}


	void Update () {
		transform.Rotate (new Vector3 (0, rotationConst, 0) * Time.deltaTime);
	}
}
