/*
 * Lets the player pick up a glove on their own floor, then runs a short tutorial. A tap walks the
 * player to the interaction point and starts PickUp, which plays the pickup animation between a
 * camera zoom in and out, spins the other unlocked floors as a demonstration, and then waits for
 * the player to pan a floor. The wait ends when a FloorPanningStopped notification arrives. After
 * that the tutorial markers are hidden and the click event is switched off.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TouchScript.Gestures;

public class GlovePickup : MonoBehaviour, Inputs {
	
	private Transform interactionPoint, meshParent, lookAtPoint;
	private PlayerController player;
	private NavMeshAgent playerAgent;
	private InputController inputController;
	private Animator anim;
	private FloorManager fm;
	private DynamicCamera dcam;
	private ClickEvent ce;
	private GameObject[] tmv;
	/// <summary>
	/// Set by FloorPanningStopped; WaitForPlayerInput clears it and then waits for it to become
	/// true.
	/// </summary>
	private bool floorFlicked;
	private GameObject editorBlock;

	void Start () {
		interactionPoint = transform.FindChild ("InteractionZone").FindChild ("InteractionPoint");
		lookAtPoint = transform.FindChild ("InteractionZone").FindChild ("LookAtPoint");
		meshParent = transform.FindChild ("InteractionZone").FindChild ("MeshParent");
		GameObject p = GameObject.FindGameObjectWithTag("Player");
		if (p != null) {
			player = p.GetComponent<PlayerController> ();
			anim = p.GetComponentInChildren<Animator> ();
			playerAgent = p.GetComponent<NavMeshAgent> ();
		}
		fm = GameObject.FindGameObjectWithTag("FloorManager").GetComponent<FloorManager>();
		ce = gameObject.GetComponent<ClickEvent>();
		inputController = GameObject.FindGameObjectWithTag("InputController").GetComponent<InputController>();
		inputController.Subscribe(this, LayerMask.GetMask("Module"));
		editorBlock = GameObject.FindGameObjectWithTag("LevelEditor");
		dcam = GameObject.FindGameObjectWithTag("CameraContainer").GetComponent<DynamicCamera>();
		NotificationCenter.DefaultCenter.AddObserver(this, "FloorPanningStarted");
		NotificationCenter.DefaultCenter.AddObserver(this, "FloorPanningStopped");
	}

	private IEnumerator PickUp() {

		if (GetComponent<ClickEvent> () != null) {
			GetComponent<ClickEvent> ().WriteMessage ();
		}
		// The collider is turned off so the glove cannot be tapped again.
		GetComponent<BoxCollider> ().enabled = false;
		player.showMarker = false;

		StartCoroutine (Toolbox.PlayerLookAt (player.transform, lookAtPoint, 2f));
		yield return StartCoroutine (dcam.Zoom (true));
		anim.SetTrigger ("PickupGlove");
		// The glove mesh is hidden 0.36 s into the pickup animation, and then the player's glove
		// state is set.
		yield return new WaitForSeconds (0.36f);
		meshParent.FindChild ("Glove").gameObject.SetActive (false);
		player.GloveActive = true;
		anim.SetBool ("Glove", true);
		yield return new WaitForSeconds (2.15f);
		anim.SetFloat ("HasGlove", 1f);
		yield return StartCoroutine (dcam.Zoom (false));
		List<GameObject> floors = Toolbox.GetFloors();

		// Every demo spin uses the flick gesture found on the first floor in the list.
		FlickGesture g = floors [0].GetComponent<FlickGesture> ();

		// Walks the floors from last to first and spins each unlocked floor the player is not on,
		// 0.5 s apart.
		for (int i = floors.Count - 1; i >= 0; i--) {
			FloorController fc = floors [i].GetComponent<FloorController> ();
			if (!fc.floorLocked && player.GetFloorNumber() != fc.floorNumber) {
				StartCoroutine(RotateFloor (floors [i], g, i));
				yield return new WaitForSeconds (0.5f);
			}
		}


		// The last spin is followed by the 0.5 s loop wait plus this 0.5 s. That is more than the
		// 0.3 s after which RotateFloor posts its FloorPanningStopped, so the demo's notification
		// arrives before WaitForPlayerInput clears floorFlicked, and only a later pan ends the
		// wait.
		yield return new WaitForSeconds(0.5f);

		editorBlock.SetActive (false);

		anim.SetBool ("Glove", false);
		yield return StartCoroutine (WaitForPlayerInput ());

		ce.enabled = false;

		tmv = GameObject.FindGameObjectsWithTag ("TutorialMarkerVertical");
		player.showMarker = true;
		if (tmv != null) {
			for (int i = 0; i < tmv.Length; i++) {
				tmv [i].SetActive (false);
			}
		}
		yield return null;
	}

	private IEnumerator RotateFloor (GameObject floor, FlickGesture g, int floorNumber) {
		// actionInProgress is cleared while the flick is handled and set again afterwards.
		player.actionInProgress = false;
		FloorController fc = floor.GetComponent<FloorController>();
		fm.NotifySubscribersFloorStartRotating (floorNumber);
		Hashtable values = new Hashtable();
		// Posts the same pan notifications a real pan would, passing the list index as the floor
		// number, so observers such as teleport pads recheck their floors.
		values.Add("floorNumber", floorNumber);
		NotificationCenter.DefaultCenter.PostNotification(this, "FloorPanningStarted", values);
		fc.HandleFlicked(g, null);
		player.actionInProgress = true;
		
		yield return new WaitForSeconds (0.3f);
		NotificationCenter.DefaultCenter.PostNotification(this, "FloorPanningStopped", values);
		fm.NotifySubscribersFloorStopRotating (floorNumber);
	}

	private IEnumerator WaitForPlayerInput() {
		floorFlicked = false;
		// Disables the player's agent and clears actionInProgress, then checks the flag once per
		// frame.
		playerAgent.enabled = false;
		player.actionInProgress = false;
		while (!floorFlicked) {
			yield return null;
		}
		yield return null;
	}

	public void FloorPanningStopped(NotificationCenter.Notification notif) {
		floorFlicked = true;
	}

	#region InputController.Inputs implementation
	public void Tap (RaycastHit hit, bool bHit)
	{

		// Accepts only a tap on this object while the player is on the same floor.
		if (bHit && player != null && hit.transform.gameObject && hit.transform == transform && hit.transform.name == transform.name && hit.transform.gameObject.GetComponentInParent<FloorController>().floorNumber == player.GetFloorNumber()) {
			player.MoveTo(gameObject, interactionPoint.position, PickUp());
		}
	}
	public void Hold (RaycastHit hit, bool bHit)
	{
	}
	public void Dragging (RaycastHit hit, bool bHit, Vector3 startPoint, Vector3 currentPoint)
	{
	}
	public void Released (InputController.InputType previousType)
	{
	}
	#endregion
}
