using UnityEngine;

public class CreditsController : MonoBehaviour {
	// Use this for initialization
	void Start () 
	{

	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	void OnEnable()
	{
		// Announces when it is shown or hidden so ScrollCreditsText can restart or stop scrolling.
		NotificationCenter.DefaultCenter.PostNotification(this, "CreditsEnabled");
	}

	void OnDisable()
	{
		NotificationCenter.DefaultCenter.PostNotification(this, "CreditsDisabled");
	}

}
