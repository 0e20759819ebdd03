/*
 * Binds the options menu's music and SFX sliders to volumes stored in PlayerPrefs on a 0 to 100
 * scale. Awake seeds missing keys at 100, sets the 0 to 1 sliders and their labels, and pushes
 * both values to the Wwise sound engine. The slider callbacks save and forward new values, and the
 * toggle methods flip the musicOn and soundOn flags.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class OptionsSoundController : MonoBehaviour {
    public Slider musicSlider;
    public Slider SFXSlider;

    AudioManager am;
    // Use this for initialization
    void Awake () {

        am = GameObject.FindGameObjectWithTag("AudioController").GetComponent<AudioManager>();

        if (!PlayerPrefs.HasKey("Volume_SFX"))
        {
            PlayerPrefs.SetFloat("Volume_SFX", 100);
        }
        if (!PlayerPrefs.HasKey("Volume_Music"))
        {
            PlayerPrefs.SetFloat("Volume_Music", 100);
        }
        
        if (SFXSlider != null)
        {
            SFXSlider.value = PlayerPrefs.GetFloat("Volume_SFX") / 100.0f;

            // The label is reached by a fixed path: the slider's third child, then first child
            // twice, so the slider hierarchy must keep that shape.
            Text value = SFXSlider.transform.GetChild(2).GetChild(0).GetChild(0).GetComponent<Text>();
            // Example: a stored 75 gives slider value 0.75 and label "75".
            value.text = Convert.ToInt32(SFXSlider.value * 100).ToString();
        }

        if (musicSlider != null)
        {
            musicSlider.value = PlayerPrefs.GetFloat("Volume_Music") / 100.0f;
            Text value = musicSlider.transform.GetChild(2).GetChild(0).GetChild(0).GetComponent<Text>();
            value.text = Convert.ToInt32(musicSlider.value * 100).ToString();
        }


        AkSoundEngine.SetRTPCValue("Volume_SFX", PlayerPrefs.GetFloat("Volume_SFX"));
        AkSoundEngine.SetRTPCValue("Volume_Music", PlayerPrefs.GetFloat("Volume_Music"));

    }
	
	public void onChangeMusic()
    {
        // Moving the slider also marks music as on.
        PlayerPrefs.SetInt("musicOn", 1);
        if (musicSlider != null)
        {
            Text value = musicSlider.transform.GetChild(2).GetChild(0).GetChild(0).GetComponent<Text>();
            value.text = Convert.ToInt32(musicSlider.value * 100).ToString();
        }

        PlayerPrefs.SetFloat("Volume_Music", (musicSlider.value * 100));
        am.UpdateEvent("Volume_Music", PlayerPrefs.GetFloat("Volume_Music"));
    }
    public void onChangeSound()
    {
        PlayerPrefs.SetInt("soundOn", 1);
        if (SFXSlider != null)
        {
            Text value = SFXSlider.transform.GetChild(2).GetChild(0).GetChild(0).GetComponent<Text>();
            value.text = Convert.ToInt32(SFXSlider.value * 100).ToString();
        }

        PlayerPrefs.SetFloat("Volume_SFX", (SFXSlider.value * 100));
        am.UpdateEvent("Volume_SFX", PlayerPrefs.GetFloat("Volume_SFX"));
    }

    public void ToggleMusicOn()
    {
        // A missing key counts as on, so the first toggle turns music off.
        bool current = Convert.ToBoolean(PlayerPrefs.GetInt("musicOn", 1));
        PlayerPrefs.SetInt("musicOn", Convert.ToInt32(!current));
        am.TriggerEvent("Play_MenuClickSounds");

        if (Convert.ToBoolean(PlayerPrefs.GetInt("musicOn")))
        {
            am.StartMusic();
        }
        else
        {
            am.StopMusic();
        }
    }

    public void ToggleSoundOn()
    {
        bool current = Convert.ToBoolean(PlayerPrefs.GetInt("soundOn", 1));
        PlayerPrefs.SetInt("soundOn", Convert.ToInt32(!current));
        am.TriggerEvent("Play_MenuClickSounds");

        // Only switching sound off has an effect here: with music also off everything stops,
        // otherwise StopAllExcept fires. Switching sound back on plays just the click.
        if (!Convert.ToBoolean(PlayerPrefs.GetInt("soundOn")))
        {
            if (!Convert.ToBoolean(PlayerPrefs.GetInt("musicOn", 1)))
            {
                am.TriggerEvent("Stop_All");
            }
            else
            {
                am.TriggerEvent("StopAllExcept");
            }
        }
      
    }
    
}
