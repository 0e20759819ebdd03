/*
 * Turns floor-rotation notifications into audio events. Start finds the AudioManager on the object
 * tagged AudioController and the FloorController on this object, then subscribes to three
 * notifications whose handlers share those two references. Panning updates a rotation parameter,
 * while the start and stop handlers trigger sound events only when the notification's floorNumber
 * matches this floor.
 */
using UnityEngine;
using System.Collections;


public class FloorSound : MonoBehaviour {
	 FloorController fc;
	 AudioManager am;

	void Start () {
		GameObject amObj = GameObject.FindGameObjectWithTag("AudioController");
		if(amObj != null){
				am = amObj.GetComponent<AudioManager>();
		}		

		fc = (FloorController)this.GetComponent ("FloorController");

		NotificationCenter.DefaultCenter.AddObserver(this, "FloorPanning");
		NotificationCenter.DefaultCenter.AddObserver(this, "FloorPanningStarted");
		NotificationCenter.DefaultCenter.AddObserver(this, "FloorPanningStopped");
	}
 
	void OnDestroy () {
	}

	/// <summary>
	/// Floors the panning.
	/// </summary>
	/// <param name="notif">Notify.</param>
	public void FloorPanning (NotificationCenter.Notification notif)
	{		
			Hashtable ht = notif.data;
			float rot = (float)ht ["rotationRelativeToStartY"];
			// Mathf.Abs makes the parameter independent of direction, so rotations of -30 and 30
			// both send 30. Unlike the start and stop handlers, this one does not filter by
			// floorNumber.
			am.UpdateEvent ("Update_Rotation", Mathf.Abs (rot));
	}

	/// <summary>
	/// Floors the panning started.
	/// </summary>
	/// <param name="notif">Notify.</param>
	public void FloorPanningStarted (NotificationCenter.Notification notif)
	{
		if(notif.data.Contains("floorNumber"))
		{
				Hashtable ht = notif.data;
				if((int)ht ["floorNumber"] == fc.floorNumber){
					am.TriggerEvent("Play_Rotation");
				}
		}
	}

		/// <summary>
		/// Floors the panning stopped.
		/// </summary>
		/// <param name="notif">Notify.</param>
	public void FloorPanningStopped (NotificationCenter.Notification notif)
	{
		if(notif.data.Contains("floorNumber"))
		{
			Hashtable ht = notif.data;
			if((int)ht ["floorNumber"] == fc.floorNumber){
				am.TriggerEvent("Stop_Rotation");
				// Stopping ends the looping rotation sound and then plays a separate click event.
				am.TriggerEvent("Play_KlickRotation");
			}
		}
	}
}
