using UnityEngine;
using System.Collections;
using TouchScript.Behaviors;

/// <summary>
/// Sits on the CameraContainer, a pivot at the tower's axis with the main camera as its child.
/// While rotateCamera is set the container turns about its up axis to keep the player's side in
/// view; the cinematics turn it to face a target and zoom the camera in and out.
/// </summary>
public class DynamicCamera : MonoBehaviour {

	public bool rotateCamera;
	public bool zoomedIn;

	public float followSpeed = 2f;
	public float zoomTime = 0.5f;
	// The camera's distance to the pivot when zoomed in, as a part of its normal distance
	public float zoomFactor = 0.5f;

	private Transform player;
	private NavMeshAgent playerAgent;
	private FloorBasePanController basePan;
	private Transform cam;
	private Vector3 normalPosition;
	private Vector3 lastPlayerPosition;

	void Awake() {
		cam = Camera.main.transform;
		normalPosition = cam.localPosition;
	}

	void Start() {
		GameObject p = GameObject.FindGameObjectWithTag("Player");
		if (p != null) {
			player = p.transform;
			playerAgent = p.GetComponent<NavMeshAgent>();
		}
		basePan = FindObjectOfType<FloorBasePanController>();
	}

	void Update() {
		if (rotateCamera && player != null) {
			TurnTo(Quaternion.Slerp(transform.rotation, Facing(player), followSpeed * Time.deltaTime));
			// Once the player has arrived and stands, and the camera has caught up, the follow ends,
			// so a camera pan afterwards is not undone
			bool arrived = !playerAgent.isActiveAndEnabled || (!playerAgent.pathPending && playerAgent.remainingDistance <= playerAgent.stoppingDistance);
			if (arrived && player.position == lastPlayerPosition && Quaternion.Angle(transform.rotation, Facing(player)) < 1f) {
				rotateCamera = false;
			}
			lastPlayerPosition = player.position;
		}
	}

	// The base's pan controller turns the same container, so it takes this turn as its own and
	// neither undoes the other
	void TurnTo(Quaternion rotation) {
		transform.rotation = rotation;
		if (basePan != null) {
			basePan.localRotationToGo = basePan.lastLocalRotation = transform.localRotation;
		}
	}

	// The container's rotation that puts the camera on the target's side of the tower
	Quaternion Facing(Transform target) {
		Vector3 toTarget = target.position - transform.position;
		toTarget.y = 0;
		if (toTarget.sqrMagnitude < 0.0001f) {
			return transform.rotation;
		}
		return Quaternion.LookRotation(-toTarget, Vector3.up);
	}

	/// <summary>
	/// Turns to face the target over time; with returnToPlayer it follows the player again after.
	/// </summary>
	public IEnumerator LookAt(Transform target, float time, bool returnToPlayer = false) {
		rotateCamera = false;
		Quaternion from = transform.rotation;
		float startTime = Time.time;
		while (Time.time - startTime < time) {
			TurnTo(Quaternion.Slerp(from, Facing(target), (Time.time - startTime) / time));
			yield return null;
		}
		TurnTo(Facing(target));
		rotateCamera = returnToPlayer;
	}

	public IEnumerator Zoom(bool zoomIn) {
		zoomedIn = zoomIn;
		Vector3 from = cam.localPosition;
		Vector3 to = zoomIn ? normalPosition * zoomFactor : normalPosition;
		float startTime = Time.time;
		while (Time.time - startTime < zoomTime) {
			cam.localPosition = Vector3.Lerp(from, to, (Time.time - startTime) / zoomTime);
			yield return null;
		}
		cam.localPosition = to;
	}

	public void SetLookAt(Transform target) {
		rotateCamera = false;
		TurnTo(Facing(target));
	}

	public void SetZoom(bool zoomIn, bool followPlayer) {
		zoomedIn = zoomIn;
		cam.localPosition = zoomIn ? normalPosition * zoomFactor : normalPosition;
		rotateCamera = followPlayer;
	}
}
