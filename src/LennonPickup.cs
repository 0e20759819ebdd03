/*
 * Keeps the companion parked and inactive at a fixed spot inside this object until the player
 * collects it. While the companion is not activated, Update reparents and repositions it every
 * frame. A tap on the player's floor walks the player to the interaction point and runs PickUp,
 * which plays the meeting animation, activates the companion and moves it into the player's
 * hierarchy.
 */
using UnityEngine;
using System.Collections;

public class LennonPickup : MonoBehaviour, Inputs {
	
	public GameObject  meshParent;
	private Transform lennonParent, interactionPoint;
	private PlayerController player;
	private InputController inputController;
	private Animator anim, lennonAnim;
	private AudioManager am;
	private CompanionController companion;
	private DynamicCamera dcam;

	void Start () {
		interactionPoint = transform.FindChild("InteractionPoint");
		lennonParent = transform.FindChild ("InteractionZone").FindChild ("LennonParent");
		GameObject p = GameObject.FindGameObjectWithTag("Player");
		if (p != null) {
			player = p.GetComponent<PlayerController>();
			anim = p.GetComponentInChildren<Animator> ();
		}
		am = GameObject.FindGameObjectWithTag("AudioController").GetComponent<AudioManager>();
		GameObject c = GameObject.FindGameObjectWithTag ("Companion");

		if (c != null) {
			companion = c.GetComponent<CompanionController> ();
			lennonAnim = c.GetComponentInChildren<Animator> ();
			// The companion is deactivated at start so Update keeps it parked here.
			companion.SetActivated (false);
			companion.Inactive ();
		}
		inputController = GameObject.FindGameObjectWithTag("InputController").GetComponent<InputController>();
		inputController.Subscribe(this, LayerMask.GetMask("Module"));
		dcam = GameObject.FindGameObjectWithTag("CameraContainer").GetComponent<DynamicCamera>();

		meshParent.SetActive (true);
		PlaceLennon ();
	}

	private void Update() {
		// Runs every frame until PickUp calls SetActivated(true), so the companion stays pinned to
		// lennonParent even if its floor moves.
		if (!companion.GetActivated ()) {
			PlaceLennon ();
		}
	}

	private void PlaceLennon() {
		// The agent is disabled so it cannot move the companion off its spot, which sits 0.5 below
		// the parent and is turned 235 degrees about Y.
		companion.gameObject.GetComponentInChildren<NavMeshAgent> ().enabled = false;
		companion.transform.parent = lennonParent;
		companion.transform.localPosition = new Vector3 (0, -0.5f, 0);
		companion.transform.localRotation = Quaternion.Euler (0f, 235, 0);
	}

	
	private IEnumerator PickUp() {

		if (GetComponent<ClickEvent> () != null) {
			GetComponent<ClickEvent> ().WriteMessage ();
		}

		StartCoroutine (dcam.LookAt (transform, 1f, false));
		StartCoroutine (Toolbox.PlayerLookAt (player.transform, lennonParent, 10f));
		yield return StartCoroutine (dcam.Zoom (true));
		GetComponent<BoxCollider> ().enabled = false;



		anim.SetTrigger ("Lennon");
		// The companion turns on 2.1 s into the player's animation and then plays its happy
		// reaction.
		yield return new WaitForSeconds (2.1f);
		// turn on lennon
		companion.Activate();
		am.TriggerEvent ("play_meeting_lennon");
		lennonAnim.SetTrigger ("Happy");
		yield return new WaitForSeconds (1.1f);
		// The agent is enabled, the activated flag set and the parent changed in the same frame,
		// so from the next frame Update no longer parks the companion.
		companion.gameObject.GetComponent<NavMeshAgent>().enabled = true;
		companion.SetActivated (true);
		// Moves the companion out of lennonParent and under the root of the player's hierarchy.
		companion.transform.parent = player.transform.root;
		yield return StartCoroutine (dcam.Zoom (false));


		yield return null;
	}

	#region InputController.Inputs implementation

	public void Tap (RaycastHit hit, bool bHit)
	{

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
