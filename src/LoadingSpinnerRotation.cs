using UnityEngine;

public class LoadingSpinnerRotation : MonoBehaviour {
	public float rotationSpeed = 3f;

	// Use this for initialization
	void Start () {
	
	}

	// Update is called once per frame
	void Update () {
		// Rotation is per frame, not per second, so the spin follows frame rate: 3 at 60 fps is
		// 180 degrees per second.
		gameObject.transform.Rotate(Vector3.forward, rotationSpeed);
	}
}
