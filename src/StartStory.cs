using UnityEngine;
using UnityEngine.UI;

public class StartStory : MonoBehaviour {

	// Use this for initialization
	void Start () {
		Debug.Log ("story"+PlayerPrefs.GetInt("PlayStory",1));
		// Story loads only while PlayStory is 1, which is the default when unset. Clearing the
		// flag makes this happen once.
		if (PlayerPrefs.GetInt("PlayStory",1) == 1) {
			Application.LoadLevel("Story");
			PlayerPrefs.SetInt("PlayStory",0);
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
