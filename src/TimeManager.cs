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
					// Unscaled time, so the change lasts duration real seconds whatever the scale,
					// and a change to 0 ends. A duration of 0 skips the loop to the line below it.
					timeElapsed += Time.unscaledDeltaTime;
					Time.timeScale = Mathf.Lerp (prevTimeScale, timeScale, timeElapsed / duration);
					yield return null;
			}
			Time.timeScale = timeScale;
	}
}
