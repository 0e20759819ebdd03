/*
 * Waits delayTime seconds, or less if a single touch begins, and then loads the next scene once
 * the Load coroutine has set done one frame after Start.
 */
using UnityEngine;
using System.Collections;

public class SplashScreenController : MonoBehaviour {
	public float delayTime = 3f;
	public bool done;
	public int loadLevelAfter;
	
	
	float timer;
	// Use this for initialization
	void Start () {
		timer = delayTime;
		StartCoroutine ("Load");
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.touchCount == 1)
		{
			if (Input.GetTouch(0).phase == TouchPhase.Began)
			{
				timer = 0;
			}
		}
		
		timer -= Time.deltaTime;
		if (timer > 0) return;
		if (done) {

			// PlayStory counts as 1 when unset, so a first run from GameSplash goes to Story;
			// otherwise the scene at build index loadLevelAfter loads.
			if(PlayerPrefs.GetInt("PlayStory",1) != 0 && Application.loadedLevelName == "GameSplash"){
				Application.LoadLevel("Story");
			}else{
				Application.LoadLevel(loadLevelAfter);
			}
		}
	}

	IEnumerator Load(){
		yield return null;
		done = true;
	}
}
