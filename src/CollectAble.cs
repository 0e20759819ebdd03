/*
 * Makes a pickup spin and bob, and removes it when the player touches it.
 */
using UnityEngine;

public class CollectAble : MonoBehaviour {
	
	float aniTimeElapsed = 0f;
	float aniTime = 0.5f;
	bool aniUp = true;
	
	// Update is called once per frame
	void Update () {
		// Direction flips after about half a second each way; at one unit per second, the pickup
		// bobs about half a unit.
		if (aniTimeElapsed > aniTime) {
			aniUp = false;
		}
		if (aniTimeElapsed < 0f) {
			aniUp = true;
		}
		
		transform.Rotate (new Vector3 (0f, 2f, 0f));
		
		
		if (aniUp) {
			transform.position = new Vector3 (transform.position.x, transform.position.y + Time.deltaTime, transform.position.z);
			aniTimeElapsed += Time.deltaTime;
		} else {		
			transform.position = new Vector3 (transform.position.x, transform.position.y - Time.deltaTime, transform.position.z);
			aniTimeElapsed -= Time.deltaTime;
		}
	}
	
	void OnTriggerEnter(Collider col) {
		if(col.tag != "Player") return;
		Destroy (gameObject);
	}
}
