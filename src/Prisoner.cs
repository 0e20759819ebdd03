/*
 * Frees a caged prisoner when the player taps it from its floor while an activated companion is
 * present. FreePrisoner turns the player to the pod and sends the companion to its point. It then
 * raises a saved prisoner count, animates the matching GUI icons, opens the pod, launches it
 * through the roof, and reports to FloorManager and the exit door. Without an active companion it
 * only plays an error sound and the failure subtitles. A cinematic prisoner's camera zoom plays at
 * most once across all instances, tracked by a static flag.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Prisoner: MonoBehaviour, Inputs  {

	public Transform mesh;
	private Transform interactionPoint, lennonPoint;
	private PlayerController player;
	private InputController inputController;
	private FloorManager fm;
	private AudioManager am;
	private CompanionController companion;
	private Animator playerAnim, prisonerAnim;
	private GameObject prisonerPickUp;
	private DynamicCamera dcam;
	public bool bCinematic;
	private RoofController roof;
	private Dumbledoors door;
	public SkinnedMeshRenderer meshPod, meshGlass;
	private Material mat, matGlass;
	/// <summary>
	/// Static, so once one cinematic has played, every later prisoner takes the short path.
	/// </summary>
	private static bool bCinematicHasPlayed = false;
	
	void Awake() {
		prisonerPickUp = GameObject.FindGameObjectWithTag("PrisonerPickUpGUI");
		mat = Resources.Load("Materials/PrisonerCocoonActiveMaterial") as Material;
		matGlass = Resources.Load("Materials/PrisonerCocoonActiveGlassMaterial") as Material;
	}

	void Start () {
		// If several transitions are marked as exits, the last one found is kept.
		foreach (GameObject transition in GameObject.FindGameObjectsWithTag("Transition")) {
			if (transition.GetComponent<Dumbledoors> ().exit) {
				door = transition.GetComponent<Dumbledoors> ();
			}
		}

		Animator[] gemAnims = prisonerPickUp.GetComponentsInChildren<Animator> ();
		foreach (Animator anim in gemAnims) {
			anim.enabled = false;
		}
		// Hides the first three image children of the pickup GUI; FreePrisoner later enables and
		// animates children by index.
		for (int i = 0; i < 3; i++) {
			prisonerPickUp.transform.GetChild (i).GetComponent<Image> ().enabled = false;
		}
		interactionPoint = transform.FindChild("InteractionPoint");
		lennonPoint = transform.FindChild ("LennonPoint");

		player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>();
		playerAnim = player.GetComponentInChildren<Animator>();
		companion = GameObject.FindGameObjectWithTag("Companion").GetComponent<CompanionController>();
		fm = GameObject.FindGameObjectWithTag("FloorManager").GetComponent<FloorManager>();
		am = GameObject.FindGameObjectWithTag("AudioController").GetComponent<AudioManager>();
		inputController = GameObject.FindGameObjectWithTag("InputController").GetComponent<InputController>();
		inputController.Subscribe(this, LayerMask.GetMask("Module"));
		dcam = GameObject.FindGameObjectWithTag("CameraContainer").GetComponent<DynamicCamera>();
		GameObject r = GameObject.FindGameObjectWithTag ("Roof");
		// With no Roof-tagged object, this object is searched instead; if it has no
		// RoofController, roof stays null and the pod launch is skipped.
		if (r == null) {
			r = this.gameObject;
		}
		roof = r.GetComponent<RoofController>();

		prisonerAnim = this.GetComponentInChildren<Animator> ();
	}

	void Update() {
		Debug.DrawRay (interactionPoint.position, Vector3.up * 2.5f, Color.green);
	}

	public void Tap (RaycastHit hit, bool bHit)
	{
		if (bHit && hit.transform.gameObject && hit.transform == transform && hit.transform.name == "Prisoner" 
			&& hit.transform.gameObject.GetComponentInParent<FloorController>().floorNumber == player.GetFloorNumber()) {
			player.MoveTo(gameObject, interactionPoint.position, FreePrisoner());
		}
	}

	private IEnumerator FreePrisoner() {
		yield return StartCoroutine (Toolbox.PlayerLookAt (player.transform, mesh.transform, 2f));
		if (companion != null && companion.GetActivated ()) {
			if (bCinematic && !bCinematicHasPlayed) {
				yield return StartCoroutine (dcam.Zoom (true));
			}
			GetComponent<BoxCollider>().enabled = false;

			if (GetComponent<ClickEvent> () != null) {
				GetComponent<ClickEvent> ().SubtitlesOnSucces ();
			}
				
			playerAnim.SetTrigger("SavePrisoner");
			companion.MoveTo(lennonPoint.position, companion.Empty());
			// Waits until the companion reports that its move has finished.
			while(companion.moveInProgress) {
				yield return null;
			}
			// The stored "localPrisoners" count defaults to 0. The first rescue gives 1, which
			// animates GUI child 0 and child 3 (prisoners + 2); the third rescue animates children
			// 2 and 5.
			int prisoners = PlayerPrefs.GetInt("localPrisoners", 0) + 1;
			am.TriggerEvent ("Play_RescueIcon");
			PlayerPrefs.SetInt("localPrisoners", prisoners);
			Animator anim = prisonerPickUp.transform.GetChild (prisoners - 1).GetComponent<Animator> ();
			anim.enabled = true;
			anim.SetBool ("Play", true);
			Animator emptyHex = prisonerPickUp.transform.GetChild (prisoners + 2).GetComponent<Animator> ();
			emptyHex.enabled = true;
			emptyHex.SetBool ("Play", true);

			// On the cinematic path the code waits for the companion to turn and hack; otherwise
			// both run while the pod animation starts.
			if (bCinematic && !bCinematicHasPlayed) {
				yield return StartCoroutine (Toolbox.PlayerLookAt (companion.transform, mesh.transform, 2f));
				yield return StartCoroutine (companion.PerformHack ());
			} else {
				StartCoroutine (Toolbox.PlayerLookAt (companion.transform, mesh.transform, 2f));
				StartCoroutine (companion.PerformHack ());
			}
			StartCoroutine (AnimatePrisonProto ());
			yield return new WaitForSeconds (0.8f);
			if (roof != null) {
				// The launch direction comes from the name of the third ancestor and the floor's
				// current Y rotation.
				roof.JettisonPod (Toolbox.GetDirectionWithRotation (transform.parent.parent.parent.name, GetComponentInParent<FloorController>().transform.rotation.eulerAngles.y));
				am.TriggerEvent ("Play_PrisonerShootOut");
			}
			yield return new WaitForSeconds (1f);
			fm.CollectPrisoner();
			if (bCinematic && !bCinematicHasPlayed){
				yield return StartCoroutine (dcam.Zoom(false));
				// Set after the zoom out, so any later prisoner with bCinematic skips the zooms
				// and the waits.
				bCinematicHasPlayed = true;
			}
			door.RescuePrisoner ();
		}
		else {
			am.TriggerEvent ("Play_Error_Rotation");
			if (GetComponent<ClickEvent> () != null) {
				GetComponent<ClickEvent> ().SubtitlesOnFail ();
			}
		}

		yield return null;
	}

	private IEnumerator AnimatePrisonProto() {
		am.TriggerEvent("Play_GlideIntoWall");
		prisonerAnim.SetTrigger("open");
		meshPod.material = mat;
		meshGlass.material = matGlass;
		yield return null;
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
}
