/*
 * Launches a roof pod upward for a compass direction and opens then closes the matching roof door.
 * Start maps each of the four direction names to its door animator and the pod's starting world
 * position. JettisonPod runs DoJettison, which starts the door sequence, flies the pod 25 units up
 * and snaps it back to its start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RoofController : MonoBehaviour
{
	public Animator roofDoorNorthAnim;
	public Animator roofDoorEastAnim;
	public Animator roofDoorSouthAnim;
	public Animator roofDoorWestAnim;

	Dictionary<string, Animator> anims = new Dictionary<string, Animator>();
	Dictionary<string, Vector3> startPositions = new Dictionary<string, Vector3>();
	Vector3 startPosition;

	Coroutine jettisonRoutine;
	Coroutine moveRoutine;

	// Use this for initialization
	void Start ()
	{
		anims.Add ("North", roofDoorNorthAnim);
		anims.Add ("East", roofDoorEastAnim);
		anims.Add ("South", roofDoorSouthAnim);
		anims.Add ("West", roofDoorWestAnim);

		startPositions.Add ("North", transform.FindChild("Pods").FindChild("North").FindChild ("Pod").position);
		startPositions.Add ("East", transform.FindChild("Pods").FindChild("East").FindChild ("Pod").position);
		startPositions.Add ("South", transform.FindChild("Pods").FindChild("South").FindChild ("Pod").position);
		startPositions.Add ("West", transform.FindChild("Pods").FindChild("West").FindChild ("Pod").position);
		
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void JettisonPod(string direction)
	{
		// Only the latest jettison is tracked; a new call stops the previous DoJettison before its
		// snap-back line runs.
		if (jettisonRoutine != null) 
		{
			StopCoroutine (jettisonRoutine);
		}

		jettisonRoutine = StartCoroutine (DoJettison (transform.FindChild("Pods").FindChild(direction).FindChild("Pod"), direction));
	}

	IEnumerator DoJettison(Transform pod, string direction)
	{

		Vector3 startPosition;
		if (startPositions.TryGetValue (direction, out startPosition)) 
		{
			StartCoroutine (Doors (direction));
			yield return StartCoroutine (Toolbox.MoveUpTo (pod, startPosition + Vector3.up * 25f, 30f));
			pod.position = startPosition;
		}

		yield return null;
	}

	IEnumerator Doors(string direction)
	{
		// The door opens 0.5 seconds after launch and closes 3.2 seconds later.
		yield return new WaitForSeconds (0.5f);

		Animator anim;
		if (anims.TryGetValue (direction, out anim)) 
		{
			anim.SetTrigger ("open");
		}

		yield return new WaitForSeconds (3.2f);

		if (anim != null) 
		{

			anim.SetTrigger ("close");

		}

		yield return null;
	}
}
