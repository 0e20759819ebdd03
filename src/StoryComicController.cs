/*
 * Runs the story comic. Start hides every panel, then either shows the language choice, when
 * PlayStory is unset or nonzero, or starts the story directly. The language buttons store the
 * choice, clear PlayStory and run StartStory. StartStory loads language-specific sprites, fades
 * the panels in one by one and turns the skip button into a continue button. SkipStory stops all
 * of this, stops both music events and loads LevelPicker.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;


public class StoryComicController : MonoBehaviour
{

	/// <summary>
	/// List order sets the art: element i gets sprite Story/story_(i+1) plus a language suffix.
	/// </summary>
	public List<StoryElement> storyList;

	GameObject skipButton;
	bool firstRun;

	private GameObject LanguageCanvas;
	private AudioManager am;

		
		// Use this for initialization
	void Start ()
	{
			ClearStoryboard ();
			skipButton = GameObject.FindGameObjectWithTag ("SkipButton");
			LanguageCanvas = GameObject.Find ("LanguageCanvas");

			am = GameObject.FindGameObjectWithTag("AudioController").GetComponent<AudioManager>();


			if(PlayerPrefs.GetInt("PlayStory",1) != 0){
				LanguageCanvas.SetActive(true);
			}else{
				LanguageCanvas.SetActive (false);
				StartCoroutine (StartStory ());
			}
	}

	// Update is called once per frame
	void Update ()
	{
	}

	void ClearStoryboard ()
	{
			// Alpha 0 keeps each panel invisible until ShowStoryElement fades it in.
			if (storyList != null) {
					for (int i = 0; i < storyList.Count; i++) {
							Image img = storyList [i].storyImage;
							Color col = img.color;
							col.a = 0;
							img.color = col;
							storyList [i].storyImage = img;
					}

			}
	}

	IEnumerator StartStory ()
	{

			// Any stored language other than Danish, including none, uses the English assets.
			bool isDanish = PlayerPrefs.GetString ("Language", "English")  == "Danish";

			if (isDanish) {
				am.TriggerEvent ("Play_Music_1_DA");
			} else {
				am.TriggerEvent ("Play_Music_1");
			}

			string loadskipclick   =  "GUI/skip_click_v1";
			string loadskipsimple  =  "GUI/skip_v1";

			if (isDanish) {
				loadskipclick  += "_da";
				loadskipsimple += "_da";
			}
			Sprite skipSpriteClick = Resources.Load(loadskipclick,typeof(Sprite)) as Sprite;
			Sprite skipSprite = Resources.Load(loadskipsimple,typeof(Sprite)) as Sprite;
			
			skipButton.GetComponent<Image>().sprite = skipSprite;
			
			// SpriteState is a struct, so this copy is filled and assigned back to the button; the
			// same copy is reused later for the continue sprites.
			SpriteState st = new SpriteState ();
			
			st.disabledSprite 	= skipSprite;
			st.highlightedSprite 	= skipSprite;
			st.pressedSprite 		= skipSpriteClick;
			
			skipButton.GetComponent<Button>().spriteState = st;


			string storyImageName;
			for (int i = 0; i < storyList.Count; i++) {
					// For the third element, Danish loads Story/story_3_da and English loads
					// Story/story_3_eng.
					storyImageName =  "Story/story_"+(i+1);
					
					if(isDanish){
						storyImageName +="_da";
					}else{
						storyImageName += "_eng";
					}
					Debug.Log("story image name = "+storyImageName);
					Sprite imageToLoad = Resources.Load(storyImageName,typeof(Sprite)) as Sprite;
						storyList[i].storyImage.GetComponent<Image>().sprite = imageToLoad;
			}

			for (int i = 0; i < storyList.Count; i++) {
					// Each panel fades in fully and then holds for its duration before the next
					// one starts, while earlier panels stay visible. Three elements with the
					// defaults take about (1+3)*3 = 12 seconds.
					yield return StartCoroutine (ShowStoryElement (storyList[i]));
					yield return new WaitForSeconds (storyList[i].duration);
			}

			string loadclick  =  "GUI/continue_click_v1";
			string loadsimple  =  "GUI/continue_v1";

			if (isDanish) {
				loadclick  += "_da";
				loadsimple += "_da";
			}
			
			
			Sprite continueSpriteClick  = Resources.Load(loadclick,typeof(Sprite)) 	as Sprite;
			Sprite continueSprite 		= Resources.Load(loadsimple,typeof(Sprite)) as Sprite;
			
			skipButton.GetComponent<Image>().sprite = continueSprite;
			
			
			st.disabledSprite 	= continueSprite;
			st.highlightedSprite 	= continueSprite;
			st.pressedSprite 		= continueSpriteClick;
			
			skipButton.GetComponent<Button>().spriteState = st;

			yield return null;

	}

	/// <summary>
	/// fadeSpeed is used as the fade length in seconds; the panel ends fully opaque.
	/// </summary>
	IEnumerator ShowStoryElement (StoryElement element)
	{
			float t = 0f;
			// Alpha rises linearly with time, so with fadeSpeed 2 the alpha at t 0.5 is 0.25. The
			// last frame usually stops short of 1, so the code after the loop sets alpha to 1. A
			// fadeSpeed of 0 or less jumps straight to opaque.
			while (t < element.fadeSpeed)
			{
					Image image = element.storyImage;
					Color c = image.color;
					c.a = Mathf.Lerp (0f, 1f, t / element.fadeSpeed);
					image.color = c;	
					t += Time.deltaTime;
					yield return null;
			}
			Color shown = element.storyImage.color;
			shown.a = 1f;
			element.storyImage.color = shown;

	}

	public void SkipStory(){
		// Stops StartStory and any running fade, so no more sprites change before the scene loads.
		StopAllCoroutines ();
	

		// Both language variants are stopped because only one of them was started.
		am.TriggerEvent("Stop_Music_1_DA");
		am.TriggerEvent("Stop_Music_1");


		Application.LoadLevel("LevelPicker");
	}

	public void DanishLanguageClicked(){
		// Clearing PlayStory makes later runs skip the language choice here, and
		// SplashScreenController no longer routes to Story.
		PlayerPrefs.SetInt("PlayStory",0);
		PlayerPrefs.SetString("Language","Danish");
		PlayerPrefs.Save();
		
		LanguageManager.Instance.LoadLanguage (PlayerPrefs.GetString("Language")); 
		LanguageCanvas.SetActive(false);

		StartCoroutine (StartStory());
	}

	public void EnglishLanguageClicked(){

		PlayerPrefs.SetInt("PlayStory",0);

		PlayerPrefs.SetString("Language","English");
		PlayerPrefs.Save();

		LanguageManager.Instance.LoadLanguage (PlayerPrefs.GetString("Language")); 
		LanguageCanvas.SetActive(false);

		StartCoroutine (StartStory());
	}

}

[System.Serializable]

public class StoryElement{
		public Image storyImage;
		/// <summary>
		/// Seconds a panel holds after its fade completes, before the next panel starts.
		/// </summary>
		public float duration = 3f;
		public float fadeSpeed =1f;
}
