/*
 * Teleport pad that moves the player, and an activated companion, one floor up or down when its
 * "TeleportFloor" object is tapped. Tap picks the direction from the player's floor and hands
 * TeleportPlayer to PlayerController.MoveTo. DoTeleport then reparents the player, plays
 * particles, scales a beam and moves the player 2.5 units up or down with MoveY. CheckFloorBelow
 * keeps teleportPossible current after each floor rotation or pan. Two static flags, shared by
 * every pad, stop a second teleport from starting while one is running.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TouchScript.Gestures;

public class FloorTeleport : MonoBehaviour, IFloorCallbacks, Inputs {

	private NavMeshAgent playerNavAgent, companionNavAgent;
	private PlayerController playerController;
	private GameObject player, companion;
	private CompanionController companionController;
	private InputController inputController;
	private FloorManager fm;
	private FloorController floor, downFloor;
	private AudioManager am;
	private Animator playerAnim;
	/// <summary>
	/// True only while the downward raycast finds the "RenderedFloor" collider and no pan has
	/// started since; TeleportPlayer does nothing when it is false.
	/// </summary>
	private bool teleportPossible;
	public GameObject companionEnd;
	/// <summary>
	/// Static, so a teleport started from any pad blocks the others until it ends.
	/// </summary>
	private static bool bPlayerTeleporting = false;
	/// <summary>
	/// Public and static; set for the length of a teleport so Tap on every pad ignores taps, and
	/// cleared again in Start and whenever a floor stops rotating.
	/// </summary>
	public static bool bTeleportPlayerRoutine = false;
	private Vector3 lastClickedPos;
	private List<GameObject> upParticles, downParticles;
	private GameObject TeleportBeam;

	void Start () {
		// Static values keep their state across scene loads, so each pad resets them when it
		// starts.
		bPlayerTeleporting = false;
		bTeleportPlayerRoutine = false;
		am = GameObject.FindGameObjectWithTag("AudioController").GetComponent<AudioManager>();
		player = GameObject.FindGameObjectWithTag("Player");
		if (player != null) {
			playerController = player.GetComponent<PlayerController>();
			playerNavAgent = player.GetComponent<NavMeshAgent>();
			playerAnim = player.GetComponentInChildren<Animator>();
		}
		companion = GameObject.FindGameObjectWithTag("Companion");
		if (companion != null) { 
			companionNavAgent = companion.GetComponent<NavMeshAgent> ();
			companionController = companion.GetComponent<CompanionController> ();
		}

		fm = GameObject.FindGameObjectWithTag("FloorManager").GetComponent<FloorManager>();
		fm.Subscribe(this);
		inputController = GameObject.FindGameObjectWithTag("InputController").GetComponent<InputController>();
		inputController.Subscribe(this, LayerMask.GetMask("Module"));
		floor = GetComponentInParent<FloorController>();
		// The floor below this pad's floor is the destination of a downward teleport; it is looked
		// up only once, here.
		downFloor = fm.FloorBelow(floor.floorNumber);

		CheckFloorBelow();
		NotificationCenter.DefaultCenter.AddObserver(this, "FloorPanningStarted");
		NotificationCenter.DefaultCenter.AddObserver(this, "FloorPanningStopped");

		if (upParticles == null) {
			upParticles = new List<GameObject>();
		}
		if (downParticles == null) {
			downParticles = new List<GameObject>();
		}
		// Collects child objects by exact name: every "ParticleActiveUp" and "ParticleActiveDown"
		// child, and the last "TeleportBeam" child found.
		Transform[] allChildTransforms = GetComponentsInChildren<Transform>();
		for (int i = 0; i < allChildTransforms.Length; i++) {
			if (allChildTransforms[i].name == "ParticleActiveUp") {
				upParticles.Add(allChildTransforms[i].gameObject);
			}
			if (allChildTransforms[i].name == "ParticleActiveDown") {
				downParticles.Add(allChildTransforms[i].gameObject);
			}
			if (allChildTransforms[i].name == "TeleportBeam") {
				TeleportBeam = allChildTransforms[i].gameObject;
			}
		}
	}

	#region IFloorCallbacks implementation
	public void FloorStartRotating (int floorNumber, bool clockwise)
	{
		// do nothing.
	}
	public void FloorStopRotating (int floorNumber, bool clockwise)
	{
		// When a rotation ends, the routine flag is cleared so taps work again, and the pad checks
		// whether a floor now lines up below it.
		bTeleportPlayerRoutine = false;
		CheckFloorBelow();
	}

	private void CheckFloorBelow() {
		RaycastHit hit;
		// Casts at most 3 units straight down against the Floor and Wall layers; hitting a wall or
		// nothing at all leaves teleporting disabled.
		if (Physics.Raycast(transform.position, Vector3.down, out hit, 3, LayerMask.GetMask("Floor", "Wall"))) {
			if (hit.collider.name == "RenderedFloor") {
				teleportPossible = true;
			}
			else {
				teleportPossible = false;
			}
		}
		else {
			teleportPossible = false;
		}
	}
	#endregion

	#region InputController.Inputs implementation
	public void Tap (RaycastHit hit, bool bHit)
	{
		// Only taps on this pad's own "TeleportFloor" transform count, and none while a teleport
		// routine is running.
		if (bHit && !bTeleportPlayerRoutine && hit.transform.gameObject && hit.transform == transform && hit.transform.name == "TeleportFloor"){
			// TeleportPlayer plays the teleport only if this still equals the pad's position.
			lastClickedPos = transform.position;
			// A pad on the player's floor sends the player down; a pad on the floor above (player
			// floor + 1) brings the player up to it. Calling TeleportPlayer here only creates the
			// iterator, so its teleportPossible check runs later, when the enumerator is first
			// advanced.
			if (hit.transform.gameObject.GetComponentInParent<FloorController>().floorNumber == playerController.GetFloorNumber()) {
				playerController.MoveTo(gameObject, transform.position, TeleportPlayer("Down"));

			} else if (hit.transform.gameObject.GetComponentInParent<FloorController>().floorNumber == playerController.GetFloorNumber() + 1) {
				playerController.MoveTo(gameObject, transform.position, TeleportPlayer("Up"));
			}
		}
	}
	public void Hold (RaycastHit hit, bool bHit)
	{
		// do nothing.
	}
	public void Dragging (RaycastHit hit, bool bHit, Vector3 startPoint, Vector3 currentPoint)
	{
		// do nothing.
	}
	public void Released (InputController.InputType previousType)
	{
		// do nothing.
	}
	public void FloorPanningStarted (NotificationCenter.Notification notif) {
		teleportPossible = false;
	}
	public void FloorPanningStopped (NotificationCenter.Notification notif) {
		// Re-enabled only if a floor is still found below after the turn.
		CheckFloorBelow();
	}

	/// <summary>
	/// Checks the shared static flag, hides the player's line and plays the sound, then waits for
	/// DoTeleport before clearing both flags.
	/// </summary>
	private IEnumerator TeleportPlayer(string teleportDirection) {
		if (!bPlayerTeleporting && teleportPossible) {
			bTeleportPlayerRoutine = true;
			playerController.line.enabled = false;
			bPlayerTeleporting = true;
			am.TriggerEvent("Play_FloorTeleport");
			if (lastClickedPos == transform.position) {
				//Play animation
				yield return StartCoroutine (DoTeleport (teleportDirection == "Up"));
			}
			bPlayerTeleporting = false;
			bTeleportPlayerRoutine = false;
		}
		yield return null;
	}

	private IEnumerator DoTeleport(bool up) {
		// Up moves the player onto this pad's floor; down moves them onto the floor below.
		Transform f = up ? floor.transform : downFloor.transform;
		// The player is reparented and the floor number updated first, so the player already
		// counts as on the destination floor while the animation plays.
		player.transform.parent = f;
		playerController.UpdateFloorNumber();
		playerAnim.SetTrigger(up ? "TeleportUp" : "TeleportDown");
		yield return new WaitForSeconds(0.2f);
		// Going down fires the "up" particle objects, and going up fires the "down" ones.
		if (!up) {
			foreach (GameObject go in upParticles) {
				go.GetComponent<Animator>().SetTrigger("teleport");
			}
		}
		else {
			foreach (GameObject go in downParticles) {
				go.GetComponent<Animator>().SetTrigger("teleport");
			}
		}
		// The companion move, the squash and the beam growth all start here. Only the growth
		// (0.125 s) is awaited; the 0.4 s shrink then runs alongside the move, and the scale is
		// restored only after MoveY finishes.
		StartCoroutine(TeleportCompanion(f, up));
		StartCoroutine(TransXZ(true));
		yield return StartCoroutine(StartTeleportBeam(0.125f));
		StartCoroutine(StopTeleportBeam(0.4f));
		yield return StartCoroutine(MoveY(player, playerNavAgent, f, up));
		StartCoroutine(TransXZ(false));
		yield return null;
	}

	private IEnumerator StartTeleportBeam(float duration) {
		float t = 0f;
		Vector3 initialScale = TeleportBeam.transform.localScale;
		while (t < duration) {
			// The lerp factor t/duration climbs from 0 toward 1, pushing the Y scale toward 15
			// while X and Z keep their starting values.
			TeleportBeam.transform.localScale = Vector3.Lerp(initialScale, new Vector3(initialScale.x, 15, initialScale.z), t/duration);
			t += Time.deltaTime;
			yield return null;
		}
		yield return null;
	}
	private IEnumerator StopTeleportBeam(float duration) {
		float t = 0f;
		Vector3 initialScale = TeleportBeam.transform.localScale;
		while (t < duration) {
			// Same as StartTeleportBeam, but drives the Y scale from its current value toward 0.
			TeleportBeam.transform.localScale = Vector3.Lerp(initialScale, new Vector3(initialScale.x, 0f, initialScale.z), t/duration);
			t += Time.deltaTime;
			yield return null;
		}
		yield return null;
	}

	private IEnumerator TeleportCompanion(Transform f, bool up) {
		// Runs 0.15 s after it starts, so the companion follows behind the player's beam.
		yield return new WaitForSeconds(0.15f);
		if (companion != null && companionController.GetActivated()) {
			// The first move goes to the pad's X and Z at the companion's own height and runs
			// MoveY on arrival; the second targets companionEnd with no follow-up routine.
			companionController.MoveTo(new Vector3(transform.position.x, companion.transform.position.y, transform.position.z), MoveY(companion, companionNavAgent, f, up));
			companionController.MoveTo(companionEnd.transform.position, null);
		}
	}
	private IEnumerator Empty() {
		yield return null;
	}

	private IEnumerator TransXZ(bool start) {
		if (start) {
			// The player is squeezed to 0.2 on X and Z while inside the beam; TransXZ(false) sets
			// the scale back to 1.
			player.transform.localScale = new Vector3(0.2f, 1, 0.2f);
		}
		else {
			player.transform.localScale = new Vector3(1, 1, 1);
		}

		yield return null;
	}

	private IEnumerator MoveY(GameObject g, NavMeshAgent agent, Transform parent, bool up) {
		// The agent is off during the vertical move so navigation cannot pull the transform back.
		// For example, a player at y 0 going up targets y 2.5 at the pad's X and Z.
		agent.enabled = false;
		Vector3 position = new Vector3 (transform.position.x, g.transform.position.y + (up ? 2.5f : -2.5f), transform.position.z);
		g.transform.parent = parent;
		yield return StartCoroutine(Toolbox.MoveUpTo (g.transform, position, 1f));
		if (agent != null) {
			// The re-enabled agent is given the arrival point as its destination so it stays
			// there.
			agent.enabled = true;
			agent.SetDestination (position);

		}
		yield return null;
	}
	#endregion
}
