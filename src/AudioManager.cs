/*
 * Posts Wwise sound events for the game, gated by the "musicOn" and "soundOn" player settings,
 * after loading one sound bank on wake. Names containing "Music" follow the music setting, others
 * follow the sound setting, and names containing "Stop" always pass. A throttled overload drops
 * repeats of a name until a coroutine clears it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[SingletonOptions(DontDestroyOnLoad = true)]
public class AudioManager : Singleton<AudioManager> 
{
	const string SOUNDBANK_MAIN = "SoundBank2";
	uint bankID;

	public string musicNum = "1";

	IList<string> timeList = new List<string>();
	
	void Awake()
	{
		// Missing settings default to 1 (on), the same default the later GetInt reads use.
		if(!PlayerPrefs.HasKey("musicOn"))
		{
			PlayerPrefs.SetInt("musicOn", 1);
		}
		
		if(!PlayerPrefs.HasKey("soundOn"))
		{
			PlayerPrefs.SetInt("soundOn", 1);
		}
		
		AkSoundEngine.LoadBank(SOUNDBANK_MAIN, AkSoundEngine.AK_DEFAULT_POOL_ID, out bankID);
	}

	void Start()
	{
		// With musicNum "1" this posts "Stop_Music_1", which always passes the gate, then
		// "Play_Music_1", which needs musicOn.
		StopMusic();
		StartMusic();
	}
	
	void OnDestroy()
	{
		StopAll();
		base.OnDestroy();
	}
	
	public void StopMusic()
	{
		TriggerEvent("Stop_Music_" + musicNum, this.gameObject);
	}
	
	public void StartMusic()
	{
		TriggerEvent("Play_Music_" + musicNum, this.gameObject);
	}
	
	IEnumerator WaitAndRemove(string eventName, float timeToWait)
	{
		yield return new WaitForSeconds(timeToWait);
		timeList.Remove(eventName);
	}
	
	public void TriggerEvent(string eventName, float timeBetween)
	{
		// A name stays in timeList for timeBetween seconds. With 0.5, a repeat call 0.2 seconds
		// later is ignored.
		if(timeList.Contains(eventName)) return;
		
		timeList.Add(eventName);
		TriggerEvent(eventName);
		StartCoroutine(WaitAndRemove(eventName, timeBetween));
	}
	
	public void TriggerEvent(string eventName)
	{
		if (this != null)
		{
			TriggerEvent(eventName, this.gameObject);
		}
	}
	
	//Stops all sounds and music
	void StopAll()
	{
		AkSoundEngine.PostEvent("Stop_All", this.gameObject);
	}
	
	//Changes the Sound engine float value
	public void UpdateEvent(string eventName, float newValue)
	{
		if( (!eventName.Contains("Music") && Convert.ToBoolean(PlayerPrefs.GetInt("soundOn", 1))) || (eventName.Contains("Music") && Convert.ToBoolean(PlayerPrefs.GetInt("musicOn", 1))) )
		{
			AkSoundEngine.SetRTPCValue(eventName, newValue);
		}
	}
	
	public void TriggerEvent(string eventName, GameObject soundEmitter)
	{
		if(eventName == "" || soundEmitter == null)
		{
			return;
		}
		
		// Convert.ToBoolean treats any nonzero setting as on. Stop events skip both settings so
		// muting never blocks a stop.
		if(eventName.Contains("Stop") || (!eventName.Contains("Music") && Convert.ToBoolean(PlayerPrefs.GetInt("soundOn", 1))) || (eventName.Contains("Music") && Convert.ToBoolean(PlayerPrefs.GetInt("musicOn", 1))) )
		{
			AkSoundEngine.PostEvent(eventName, soundEmitter);
		}
	}
}
