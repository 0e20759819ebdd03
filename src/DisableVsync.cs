using UnityEngine;

public class DisableVsync : MonoBehaviour {


	// Use this for initialization
	void Awake () {
		// Set in Awake so vsync is off before any Start runs, which leaves the frame rate untied
		// from the display refresh.
		QualitySettings.vSyncCount = 0;
	}
	
	void Start () {
	
	}
	void Update () {

	}
}
