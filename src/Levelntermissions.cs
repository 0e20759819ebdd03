/*
 * Places the player, and the companion when it travels with them, inside the level's entrance when
 * a level starts. It finds the first "Transition" object whose Dumbledoors.exit is false. When the
 * static flag bPlayCinematic is false, both are moved straight to their exit points and navigation
 * is switched on. Otherwise EnterPrison plays an entrance scene: the camera zooms to the door, the
 * door opens with particles and sound, and the player walks out. CompanionEnterPrison runs
 * alongside it and moves the companion. Input and the player's actionInProgress flag are held
 * until the scene ends.
 */
using UnityEngine;
using System.Collections;

public class Levelntermissions : MonoBehaviour {
	/// <summary>
	/// Because the flag is static, one value applies to every instance and stays set across scene
	/// loads.
	/// </summary>
	public static bool bPlayCinematic = true;
	public bool disabled = false;
	private float lennonY = 0.75f;

	private GameObject entrance, player, companion;
	private PlayerController playerController;
	private CompanionController companionController;
	private Transform interactionPoint, insidePoint;
	private Transform lennonExit, lennonStart;
	private Animator doorAnimation, playerAnim;
	private ParticleSystem[] pSystems;
	private AudioManager am;
	private DynamicCamera dcam;
	private InputController ic;
	private bool bLennonPickupAvailable;

	// Use this for initialization
	void Start () {
		dcam = GameObject.FindGameObjectWithTag("CameraContainer").GetComponent<DynamicCamera>();
		ic = GameObject.FindGameObjectWithTag("InputController").GetComponent<InputController>();
		
		// The camera and input controller are fetched before this check, so a disabled instance
		// still holds them but moves nothing.
		if (disabled) {
			return;
		}
		
		// A LennonPickup in the scene means the companion is not yet following, so it is neither
		// placed at the door nor walked in.
		bLennonPickupAvailable = GameObject.FindGameObjectWithTag("LennonPickup") != null;
		
		am = GameObject.FindGameObjectWithTag("AudioController").GetComponent<AudioManager>();


		entrance = FindEntrance();
		pSystems = entrance != null ? entrance.GetComponentsInChildren<ParticleSystem>() : null;



		if (entrance != null) {
			interactionPoint = entrance.transform.FindChild("InteractionPoint");
			insidePoint = entrance.transform.FindChild("InsidePoint");
			lennonStart = entrance.transform.FindChild("LennonStart");
			lennonExit = entrance.transform.FindChild("LennonExit");
			doorAnimation = entrance.GetComponentInChildren<Animator>();
		} else {
			Debug.LogWarning("Entrance not found");
		}

		player = GameObject.FindGameObjectWithTag("Player");
		if (player != null) {
			playerController = player.GetComponent<PlayerController>();
			playerAnim = player.GetComponentInChildren<Animator>();
		}

		companion = GameObject.FindGameObjectWithTag("Companion");
		if (companion != null) {
			companionController = companion.GetComponent<CompanionController>();
		}

		if (entrance != null && playerController != null) {
			// Start by placing the character outside of the entrance
			player.transform.parent = entrance.transform.root;
			// The agent is switched off while the transform is set directly, and turned back on
			// once the player is at the final spot.
			playerController.GetComponent<NavMeshAgent>().enabled = false;

			Vector3 newPos = new Vector3(insidePoint.position.x, insidePoint.position.y, insidePoint.position.z);
			// The companion's start point is raised by lennonY (0.75) above the LennonStart
			// marker.
			Vector3 lennonNewPos = new Vector3(lennonStart.position.x, lennonStart.position.y + lennonY, lennonStart.position.z);

			// Both characters face 180 degrees from the yaw of the entrance's great-grandparent.
			Quaternion newRot = Quaternion.Euler(new Vector3(0, entrance.transform.parent.parent.parent.rotation.eulerAngles.y + 180, 0));

			playerController.transform.position = newPos;
			playerController.transform.localRotation = newRot;

			// The companion moves only when it exists, no pickup is waiting and it is activated;
			// this same test reappears in EnterPrison.
			if (companionController != null && !bLennonPickupAvailable && companionController.GetActivated()) {
				companion.transform.parent = entrance.transform.root;
				companionController.GetComponent<NavMeshAgent>().enabled = false;

				companionController.transform.position = lennonNewPos;
				companionController.transform.localRotation = newRot;
			}

			if (!bPlayCinematic) {
				// With the scene skipped, input returns at once and both characters start at their
				// exit points.
				ic.enable();
				player.transform.position = interactionPoint.position;
				
				if (companion != null) {
					companion.transform.position = lennonExit.position;
					companionController.GetComponent<NavMeshAgent>().enabled = true;
				}	
				
				playerController.GetComponent<NavMeshAgent>().enabled = true;
			} else {
				StartCoroutine(EnterPrison());
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (disabled) {
			return;
		}	
	}

	IEnumerator EnterPrison () {
		dcam.SetLookAt (entrance.transform);
		dcam.SetZoom (true, false);
		StartCoroutine(dcam.LookAt (entrance.transform, 1.0f, false));
		// Input is disabled and actionInProgress is set until the scene finishes at its end.
		ic.disable ();
		playerController.actionInProgress = true;

		StartCoroutine(Toolbox.PlayerLookAt(player.transform, interactionPoint, 2.0f));
		// Open Door
		doorAnimation.SetBool("open", true);
		//door animation sound
		am.TriggerEvent("Play_PrisonDoor");

		// The entrance needs at least two particle systems among its children; both run for one
		// second while the door opens.
		pSystems[0].Play();
		pSystems[1].Play();
		
		yield return new WaitForSeconds(1);
		
		pSystems[0].Stop();
		pSystems[1].Stop();

		// Move Companion to Entrance point
		if (companionController != null && !bLennonPickupAvailable && companionController.GetActivated()) {
			// The companion's coroutine is started without waiting, so it runs alongside the
			// player's walk.
			StartCoroutine(CompanionEnterPrison());
		}

		// Move Player to Entrance Point
		playerAnim.SetTrigger("Enter");
		// Wait for animation to start

		yield return new WaitForSeconds(0.27f);

		// The walk to the interaction point finishes before the door or navigation is changed.
		yield return StartCoroutine(Toolbox.PlayerMoveTo(player.transform, interactionPoint, 1.0f));
		
		// Close Door unless the companion walks in; CompanionEnterPrison closes it after the companion
		if (companionController == null || bLennonPickupAvailable) {
			// These two branches cover exactly the cases where the companion test before
			// CompanionEnterPrison failed, so the door is closed once either way.
			doorAnimation.SetBool("open", false);
		}else if(companionController != null && !companionController.GetActivated()) {
			doorAnimation.SetBool("open", false);
		}

		// Enable Player Navigation
		if(Application.loadedLevelName == "Level002"){
			playerController.GetComponent<NavMeshAgent>().enabled = true;
			yield return new WaitForEndOfFrame();
			playerController.GetComponent<NavMeshAgent>().enabled = false;
			yield return new WaitForSeconds(1);
		}
		playerController.GetComponent<NavMeshAgent>().enabled = true;
		playerController.actionInProgress = false;

		// Return camera to normal view
		yield return StartCoroutine(dcam.Zoom(false));
		// Input returns only after the camera has zoomed back out.
		ic.enable();

		yield return null;
	}

	IEnumerator CompanionEnterPrison() {
		// The door closes and the companion's agent starts only after LerpTo reaches lennonExit.
		yield return StartCoroutine(companionController.LerpTo(lennonExit, 5.0f));
		
		doorAnimation.SetBool("open", false);
		
		NavMeshAgent agent = companionController.GetComponent<NavMeshAgent>();
		agent.enabled = true;

		yield return null;
	}

	GameObject FindEntrance () {
		GameObject[] entrances = GameObject.FindGameObjectsWithTag("Transition");
		foreach (GameObject entrance in entrances) {
			// Every "Transition" object needs a Dumbledoors component. The first one that is not
			// an exit is returned, or null if there is none.
			if (!entrance.GetComponent<Dumbledoors>().exit) {
				return entrance;
			}
		}
		return null;
	}
}
