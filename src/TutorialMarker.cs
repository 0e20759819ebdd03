/*
 * Spins the marker 2 degrees per frame and bobs it. It rises at one unit per second until more
 * than aniTime has passed, then falls until the counter drops below zero, so each half of the bob
 * lasts about half a second.
 */
using UnityEngine;

public class TutorialMarker : MonoBehaviour
{

	float aniTimeElapsed;
	float aniTime = 0.5f;

	bool aniUp = true;
	
	// Update is called once per frame
	void Update ()
	{
			if (aniTimeElapsed > aniTime) {
					aniUp = false;
			}
			if (aniTimeElapsed < 0) {
					aniUp = true;
			}
			// The turn is per frame, not per second, so the spin speed follows the frame rate.
			transform.Rotate (new Vector3(0, 2f, 0));

			if (aniUp) {
				transform.position = new Vector3 (transform.position.x, transform.position.y + Time.deltaTime, transform.position.z);
				aniTimeElapsed += Time.deltaTime;

			} else {
				transform.position = new Vector3 (transform.position.x, transform.position.y - Time.deltaTime, transform.position.z);
				aniTimeElapsed -= Time.deltaTime;
			}
		
	}
}
