/*
 * Scrolls MessageTarget vertically with single-finger drags and, on release, snaps it to the Y of
 * the nearest object tagged LevelButton. Start caches those buttons once and sizes the distance
 * array to match. Update moves the target during mostly vertical moves. At touch end it picks the
 * closest button and starts lerpFromTo, which any later single touch cancels.
 */
using UnityEngine;
using System.Collections;

public class Swipenputs : MonoBehaviour {
	
	public GameObject MessageTarget;
	public float minMovement = 20; // Minimum movement required to be considered a swipe
	public bool sendUpMessage = true;
	public bool sendDownMessage = true;
	public bool sendLeftMessage = true;
	public bool sendRightMessage = true;
	private GameObject[] buttons;
	private float[] distance;
	
	private Vector2 StartPos;
	private float positionY;
	
	// Use this for initialization
	void Start () {

		buttons = GameObject.FindGameObjectsWithTag("LevelButton");
		distance = new float[buttons.Length];
		
		}
	
	// Update is called once per frame
	void Update () {
	
	Touch[] touches = Input.touches;
	if (touches.Length > 0)
		{

			// Single touch. A new touch takes over from a running snap.
			if(touches.Length == 1){
				StopAllCoroutines();
				if(touches[0].phase == TouchPhase.Moved ){
					Vector2 delta = touches[0].deltaPosition;
					// Only drags whose vertical part dominates move the target; horizontal swipes
					// are ignored.
					if(Mathf.Abs(delta.y) > Mathf.Abs(delta.x)){

						// Subtracting moves the target against the finger; a delta.y of 200 at
						// 0.02 seconds per frame moves it 4 units down.
						positionY = MessageTarget.transform.position.y - delta.y * Time.deltaTime;
						MessageTarget.transform.position = new Vector3(
							MessageTarget.transform.position.x,
							positionY,
							MessageTarget.transform.position.z);
					}
				}
				if(touches[0].phase == TouchPhase.Ended){
						for (int i = 0; i < buttons.Length; i++){
								distance[i] = Mathf.Abs(MessageTarget.transform.position.y-buttons[i].transform.position.y);
						}
						// If two buttons are equally close, the later one in the loop sets
						// positionY.
						float minDist = Mathf.Min(distance);
					
						for (int i = 0; i < buttons.Length; i++){
								if(minDist == distance[i]){
										positionY = buttons[i].transform.position.y;
								}
						}
		
					Vector3 endPos = new Vector3(MessageTarget.transform.position.x,positionY,MessageTarget.transform.position.z);
					StartCoroutine(lerpFromTo(MessageTarget, endPos));

				}
			}
		}
		
	}

	IEnumerator lerpFromTo (GameObject camera, Vector3 end)
	{
		float startTime = 0;
		float moveTime = 0.6f;

		while (startTime < moveTime) {
			// Lerping from the current position with a rising fraction gives a fast start and a
			// slow finish over about 0.6 seconds.
			camera.transform.position = Vector3.Lerp(
				camera.transform.position, end, startTime/moveTime);
			startTime += Time.deltaTime;
			yield return null;
		}
		yield return null;
	}

}
