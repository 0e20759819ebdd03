/*
 * Sizes and positions the two wire segments of a cable so that each one reaches from the cable's
 * centre to a fixed end point. Start finds the child transforms under "Cable" and places the wires
 * once. While the game is not playing, the class runs in the editor and Update repeats the
 * placement every frame, so the wires follow as the cable is moved. In play mode the wires are set
 * only in Start.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CableDynamic : MonoBehaviour {

	private Transform cLeft, cRight, aLeft, aRight, center;
	private float rightOffset = -0.125f;
	private float leftOffset = -0.125f;
	
	public bool snap = true;

	// Use this for initialization
	void Start () {
		// All five lookups need a child named "Cable" with children "RightAnchor", "Right",
		// "LeftAnchor" and "Left"; PlaceCables reads every one of them.
		center = transform.FindChild ("Cable").transform;
		aRight = transform.FindChild ("Cable").FindChild("RightAnchor").transform;
		cRight = transform.FindChild ("Cable").FindChild ("Right").transform;
		aLeft = transform.FindChild ("Cable").FindChild("LeftAnchor").transform;
		cLeft = transform.FindChild ("Cable").FindChild ("Left").transform;
		
		PlaceCables ();
	}

	void Update () {
		// During play the cable keeps the sizes it got in Start.
		if (Application.isPlaying) {
			return;
		} else {
			// Place cables at appropriate height
			PlaceCables ();
		}
	}

	private void PlaceCables () {
		// Horisontal Wire
		float rScale = Mathf.Abs (aRight.localPosition.x) + rightOffset;
		
		// Vertical Wire
		float lScale = Mathf.Abs (aLeft.localPosition.y) + leftOffset;
		
		if (snap) {
			// The angle is truncated to an int, so only exact multiples of 90 pick a case. For
			// example, 89.9 becomes 89 and falls to default, which keeps the lengths measured from
			// the anchors.
			switch ((int)(center.rotation.eulerAngles.z % 360)) {
				case 0:
					// Worked example at 0 degrees with centre x = 0.25: rScale = |0.75 + 0.25| -
					// 0.125 = 0.875.
					rScale = Mathf.Abs (0.75f + center.localPosition.x) + rightOffset;
					lScale = Mathf.Abs(1.25f + center.localPosition.y) + leftOffset;
				break;
				case 180:
					rScale = Mathf.Abs (0.75f - center.localPosition.x) + rightOffset;
					lScale = Mathf.Abs (1.25f - center.localPosition.y) + leftOffset;
				break;
				case 90:
					rScale = Mathf.Abs (1.25f + center.localPosition.y) + rightOffset;
					lScale = Mathf.Abs (0.75f - center.localPosition.x) + leftOffset;
				break;
				case 270:
					rScale = Mathf.Abs (1.25f - center.localPosition.y) + rightOffset;
					lScale = Mathf.Abs (0.75f + center.localPosition.x) + leftOffset;
				break;
				default:
					break;
			}
		}

		// Only the Y scale carries the length, so each wire mesh is taken to run along its local Y
		// axis.
		cRight.transform.localScale = new Vector3 (1, rScale, 1);
		cLeft.transform.localScale = new Vector3 (1, lScale, 1);
		
		// Place in correct location (moved by half of the scale)
		cRight.transform.localPosition = new Vector3 (rightOffset - rScale/2, 0, 0.07f);
		// Each wire is shifted by half its length so one end stays at the offset point. With
		// rScale 0.875, the right wire's x is -0.125 - 0.4375 = -0.5625; z is pushed to 0.07 on
		// both wires.
		cLeft.transform.localPosition = new Vector3 (0, leftOffset - lScale/2, 0.07f);
	}
}
