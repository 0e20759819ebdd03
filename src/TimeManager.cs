using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TimeManager : MonoBehaviour
{

	private float timeElapsed = 0;
	private float prevTimeScale = 1;


	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{

	}

	public void ChangeTimeScale (float timeScale, float duration)
	{
			// Stops any running change so only one coroutine writes Time.timeScale. The new change
			// starts from the current scale.
			StopAllCoroutines ();
			timeElapsed = 0;
			prevTimeScale = Time.timeScale;
			StartCoroutine (TimeScaleCoroutine (timeScale, duration));
	}

	IEnumerator TimeScaleCoroutine (float timeScale, float duration)
	{

			while (timeElapsed < duration) {
					// Time.deltaTime is scaled, so a slower scale also slows this change. With a
					// duration of 2, timeElapsed reaches 2 after 4 seconds at scale 1. A duration
					// of 0 skips the loop.
					timeElapsed += Time.deltaTime / duration;
					Time.timeScale = Mathf.Lerp (prevTimeScale, timeScale, timeElapsed / duration);
					yield return null;
			}
	}
}
