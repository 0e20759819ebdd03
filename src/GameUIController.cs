using UnityEngine;
using UnityEngine.UI;

public class GameUIController : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void backToMenu() {
        // The scene named LevelPicker must be listed in the build settings to load.
        Application.LoadLevel("LevelPicker");
    }
}
