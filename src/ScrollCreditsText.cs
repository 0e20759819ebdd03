/*
 * Scrolls this object upward while the credits are shown. Awake stores the start position and
 * subscribes to the credits notifications. Enabling resets the object to that position and starts
 * ScrollText, and disabling stops it.
 */
using UnityEngine;
using System.Collections;

public class ScrollCreditsText : MonoBehaviour {
	
	public float scrollSpeed = 30;

	Vector3 initialPosition; 

	void Awake()
	{
		initialPosition = transform.localPosition;	
		NotificationCenter.DefaultCenter.AddObserver(this, "CreditsDisabled");
		NotificationCenter.DefaultCenter.AddObserver(this, "CreditsEnabled");

	}	

	// Use this for initialization
	void Start () {

	}

	IEnumerator ScrollText()
	{


		// Moves up at scrollSpeed units per second until Y passes minus twice the starting Y, so a
		// start of -500 stops above 1000. With a positive start Y the loop is skipped.
		while(transform.localPosition.y <=  - initialPosition.y * 2f)
		{
			transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y + Time.deltaTime*scrollSpeed, transform.localPosition.z);
			yield return null;
		}
		yield return null;
	}

	void CreditsEnabled(NotificationCenter.Notification notif)
	{
		transform.localPosition = initialPosition;
		StartCoroutine(ScrollText());
	}

	void CreditsDisabled(NotificationCenter.Notification notif)
	{
		StopAllCoroutines();
	}
}
