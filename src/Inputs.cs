using UnityEngine;

/// <summary>
/// What the InputController sends to each subscriber: a tap, a hold and a drag with the raycast hit
/// of the press, and the release with the gesture that just ended.
/// </summary>
public interface Inputs {
	void Tap(RaycastHit hit, bool bHit);
	void Hold(RaycastHit hit, bool bHit);
	void Dragging(RaycastHit hit, bool bHit, Vector3 startPoint, Vector3 currentPoint);
	void Released(InputController.InputType previousType);
}
