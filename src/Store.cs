using UnityEngine;


public class Store : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		Debug.Log (PlayerPrefs.GetInt("EditorUnlocked",0));
		// Once EditorUnlocked is 1, this object hides itself on every later start.
		if (PlayerPrefs.GetInt ("EditorUnlocked",0) == 1) {
			gameObject.SetActive(false);
		}

	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void unlockEditor(){
		PlayerPrefs.SetInt ("EditorUnlocked", 1);
		gameObject.SetActive (false);


	}
}
