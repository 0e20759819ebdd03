using UnityEngine;

/// <summary>
/// Holds this object's subtitles and the display on the tutorial canvas that shows them.
/// </summary>
public class SubtitleMessage : MonoBehaviour {

	public TutorialMessage[] tutorialMessages;
	protected TutorialManager tm;

	protected void Awake() {
		GameObject canvas = GameObject.FindGameObjectWithTag("TutorialCanvas");
		if (canvas != null) {
			tm = canvas.GetComponent<TutorialManager>();
		}
	}
}
