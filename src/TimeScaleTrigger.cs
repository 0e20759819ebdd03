/*
 * When an object tagged Player enters this trigger, and this component is enabled and the
 * InputController is not disabled, it asks the TimeManager to change the time scale to timeScale
 * over changeDuration.
 */
using UnityEngine;

public class TimeScaleTrigger : MonoBehaviour
{

	TimeManager tm;
	InputController ic;

	public float timeScale = 1;
	public float changeDuration = 1;

	void Start ()
	{
			tm = GameObject.FindGameObjectWithTag("TimeManager").GetComponent<TimeManager> ();
			ic = GameObject.FindGameObjectWithTag("InputController").GetComponent<InputController>();
			Debug.Log ("tm " + tm);
		
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	void OnTriggerEnter (Collider other)
	{
			if (enabled && !ic.isDisabled && other.gameObject.CompareTag("Player")){
					tm.ChangeTimeScale (timeScale, changeDuration);
					// Destroying the whole GameObject makes the trigger fire only once.
					Destroy (gameObject); 
			}
	}
}
