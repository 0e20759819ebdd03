/*
 * Runs the 3D level map: it reads progress from PlayerPrefs, orders the level buttons by height,
 * and locks or unlocks each one by progress and by whether the full game is bought, swapping
 * materials and number badges to match. A light beam marks the current level, a buy canvas sits
 * above the last free level, and a confirmation screen opens on request or on a one-shot flag.
 * BuySequence sets the bought flag and reruns the beam and lock steps, which read that flag every
 * time.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CameraDrag : MonoBehaviour {
	//last finished story level
	public int lastLevelFinished;
	
	//last finished 2nd quest level
	public int sq3opened;
	
	//last 2nd quest level
	public int lastLevelFinishedSqLevel003;
	//last free level
	public int lastfreeLevel;
	
	public Material[] lockedMaterials = new Material[4];
	public Material[] unlockMaterials = new Material[4];
	
	public Sprite defaultSprite;
	public Sprite lockedSprite;

	public float ParticleOffset;
	public int buyMenuOffset;
	
	//Conformation Buy Screen GameObjects
	protected AudioManager am;
	private GameObject lightBeam;
	private float positionY;
	
	private GameObject[] buttons;
	private GameObject[] buttonsSeqLevel003;
	private int buttonDistance;
	Vector3 localPosition;
	Vector3 parentPosition;
	
	public GameObject lastFreeLevelGO;
	
	private GameObject conformationScreen;
	
	private Dictionary<float,GameObject> buttonsY;
	Dictionary<string,GameObject[]> buttonSeq;
	
	private GameObject canvas;
	
	Vector3 lastDirection;
	float gestureStartTime = 0;
	
	void Awake() {
		// Awake seeds every key that Start and LockLevels read, so a first run finds defaults;
		// LastFreeLevel is overwritten each time from the inspector value.
		PlayerPrefs.SetInt ("LastFreeLevel", lastfreeLevel);
		
		if (!PlayerPrefs.HasKey ("AccessPaidLevel")) {
			PlayerPrefs.SetInt ("AccessPaidLevel", 0);
		}
		
		if (!PlayerPrefs.HasKey ("gameBought")) {
			PlayerPrefs.SetInt ("gameBought", 0);
		}

		if (!PlayerPrefs.HasKey ("gameFinished")) {
			PlayerPrefs.SetInt ("gameFinished", 0);
		}

		if (!PlayerPrefs.HasKey ("LastLevelFinished")) {
			PlayerPrefs.SetInt ("LastLevelFinished", 0);
		}
	}
	
	void Start () {
		am = GameObject.FindGameObjectWithTag ("AudioController").GetComponent<AudioManager>();
		canvas = GameObject.FindGameObjectWithTag("WorldUI");
		lastLevelFinished = PlayerPrefs.GetInt("LastLevelFinished");
		conformationScreen = GameObject.FindGameObjectWithTag("ConformationScreen"); 
		
		// AccessPaidLevel is a one-shot request: it opens the confirmation screen and is cleared
		// at once, so the next visit starts with the screen closed.
		if (System.Convert.ToBoolean(PlayerPrefs.GetInt("AccessPaidLevel"))) {
			conformationScreen.SetActive(true);
			localizeTextAndButtons();
			PlayerPrefs.SetInt("AccessPaidLevel", 0);
		} else {
			conformationScreen.SetActive(false);
		}
		
		buttons = GameObject.FindGameObjectsWithTag("LevelButton");
		buttonSeq = new Dictionary<string,GameObject[]>();
		buttonSeq.Add("Story",buttons);
		
		// Sorting happens in place on the array held both in the field and under "Story", so both
		// see the height order.
		InitializeButtonSequence (buttonSeq["Story"]);
		
		canvas.SetActive(!System.Convert.ToBoolean(PlayerPrefs.GetInt ("gameBought", 0)));
		canvas.transform.position = new Vector3 (canvas.transform.position.x, lastFreeLevelGO.transform.position.y + buyMenuOffset, canvas.transform.position.z);
		
		lightBeam = GameObject.FindGameObjectWithTag("LightBeam");
		initializeLightBeam();
		
		LockLevels("Story", lastLevelFinished);
		NotificationCenter.DefaultCenter.AddObserver(this, "YellowZoneTapped");
	}
	
	void YellowZoneTapped(NotificationCenter.Notification notif)
	{
		EnableConformationScreen(string.Empty);
	}
	
	void initializeLightBeam() {
		//Is the nxt level & player hasn't paid -> 1 level ahead
		if(lastLevelFinished == lastfreeLevel && System.Convert.ToBoolean(PlayerPrefs.GetInt ("gameBought", 0)) == false) {
			if (lastLevelFinished > 0) {
				lightBeam.SetActive(true);
				
				//determine current level by lastfreeLevel
				localPosition = lightBeam.transform.localPosition;
				parentPosition = buttons[lastLevelFinished-2].transform.position;
				lightBeam.transform.SetParent(buttons[lastLevelFinished-2].transform);
				// The beam's current local offset is reapplied relative to the button before
				// reparenting; SetParent keeps the world position, so the offset survives.
				lightBeam.transform.position = parentPosition + localPosition;
				
				if (lastLevelFinished > (buttons.Length - 1)) {
					lightBeam.transform.SetParent (buttons [buttons.Length - 1].transform);
				} else {
					lightBeam.transform.SetParent (buttons [lastLevelFinished-2].transform);
				}
			} else {
				lightBeam.SetActive(false);
			}
			
			//Player has payed -> There is no upper limit at this point; the newest level = last finished + 1
		} else if(lastLevelFinished > 0) {
			lightBeam.SetActive(true);
			
			//determine current level by lastLevelFinished
			localPosition = lightBeam.transform.localPosition;
			parentPosition = buttons[lastLevelFinished-1].transform.position;
			lightBeam.transform.SetParent(buttons[lastLevelFinished-1].transform);
			lightBeam.transform.position = parentPosition + localPosition;
			
			if (lastLevelFinished > (buttons.Length - 1)) {
				lightBeam.transform.SetParent (buttons [buttons.Length - 1].transform);
			} else {
				lightBeam.transform.SetParent (buttons [lastLevelFinished-1].transform);
			}
		} else {
			lightBeam.SetActive(false);
		}
	}
	
	IEnumerator lerpFromTo(GameObject gobj, Vector3 end) {
		float moveTime = 0.6f;
		float startTime = 0;
		
		// Each frame lerps from the current position, with t growing from 0 toward 1 over 0.6 s,
		// so the motion speeds up toward the end.
		while (startTime < moveTime) {
			gobj.transform.position = Vector3.Lerp(gobj.transform.position, end, (startTime/moveTime));
			startTime += Time.deltaTime;
			yield return null;
		}
		
		yield return null;
	}
	
	public void LockLevels(string name, int lastLevel) {
		//Get all Buttons and lock
		GameObject[] buttons = buttonSeq[name];
		for(int i = 0; i < buttons.Length; i++) {
			
			Material[] newMats;
			
			// goto position cause materials array
			int num = buttons[i].GetComponentInChildren<MeshRenderer>().materials.Length;
			
			newMats = new Material[num];
			
			// A level is locked when it lies beyond the next level or, if the game is unbought, at
			// or past index lastfreeLevel; e.g. free limit 5 locks indices 5 and up, which are
			// levels 6 onward.
			if(i > lastLevel || (i > lastfreeLevel-1 && !System.Convert.ToBoolean(PlayerPrefs.GetInt ("gameBought", 0)))) {
				buttons[i].GetComponent<LevelThumbnails>().enabled = false;
				
				//choose lock material by buttonNumber
				Material lockMat = lockedMaterials[(i-((i/4)*4))];
				
				for(int j = 0; j < num; j++){
					if (num > 0) {
						newMats[j] = lockMat;
					}
				}
			} else {
				buttons[i].GetComponent<LevelThumbnails>().enabled = true;
				Material unlockMat = unlockMaterials[(i-((i/4)*4))];
				
				for(int j = 0; j < num; j++){
					if (num > 0) {
						newMats[j] = unlockMat;
					}
				}
			}
			
			// Every slot gets the same material; assigning a whole new array is what makes the
			// renderer apply it.
			buttons[i].GetComponentInChildren<MeshRenderer>().materials = newMats;
			
			foreach(Transform child in buttons[i].transform.GetChild(1)) {
				
				if(child.CompareTag("LevelNumber")) {
					// Each badge is reset to the unlocked look first and then switched back if
					// locked, so a level unlocked by BuySequence loses its lock sprite.
					child.GetComponentInChildren<Text>().enabled = true;
					child.GetComponentInChildren<Button>().interactable = true;
					child.GetComponentInChildren<Image>().sprite = defaultSprite;
					child.GetComponentInChildren<Text>().text = (i+1).ToString();
					
					if(i > lastLevel || (i > lastfreeLevel-1 && !System.Convert.ToBoolean(PlayerPrefs.GetInt ("gameBought", 0)))) {
						child.GetComponentInChildren<Text>().enabled = false;
						child.GetComponentInChildren<Button>().interactable = false;
						child.GetComponentInChildren<Image>().sprite = lockedSprite;
					}
				}
			}
		}
	}
	
	public void InitializeButtonSequence(GameObject[] buttonSequence) {
		//only works when buttons are aligned on the Y axis
		
		buttonsY = new Dictionary<float, GameObject>();
		
		foreach(GameObject button in buttonSequence) {
			// Keys are Y positions, so two buttons at the same height make Add throw.
			buttonsY.Add(button.transform.position.y, button);
		}
		
		List<float> buttonYPositions = new List<float>(buttonsY.Keys);
		// Sorted by ascending Y: index 0 is the lowest button on the map.
		buttonYPositions.Sort();
		
		for(int i = 0; i < buttonSequence.Length; i++) {
			buttonSequence[i] = buttonsY[buttonYPositions[i]];
		}
		
		// Spacing comes from the two lowest buttons, truncated to whole units, and is saved under
		// ButtonDistance.
		if(buttonSequence[0].CompareTag("LevelButton")) buttonDistance = (int)Mathf.Abs(buttonYPositions[0]-buttonYPositions[1]);
		
		PlayerPrefs.SetInt("ButtonDistance", buttonDistance);
		
		//Show/Hide Prisoner Images
		foreach(GameObject button in buttonSequence) {
			LevelThumbnails lt = button.GetComponent<LevelThumbnails>();
			
			string levelName = lt.levelName;
			int prisonerCount = lt.prisonerCount;
			
			// Prisoner icons sit at child path 1/0/0. The first prisonerCount icons are greyed,
			// all icons hide when there are none, and then as many as saved under
			// "Prisoners"+levelName are re-enabled; e.g. 3 prisoners with 1 saved leaves icon 0
			// active and icons 1 and 2 greyed.
			for(int i = 0; i < prisonerCount; i++) {
				button.transform.GetChild(1).GetChild(0).GetChild(0).GetChild(i).gameObject.GetComponent<Button>().interactable = false;
			}
			
			if(prisonerCount == 0) {
				for(int i = 0; i < button.transform.GetChild(1).GetChild(0).GetChild(0).childCount; i++) {
					button.transform.GetChild(1).GetChild(0).GetChild(0).GetChild(i).gameObject.SetActive(false);
				}
			}
			
			for(int i = 0; i < PlayerPrefs.GetInt("Prisoners"+levelName, 0); i++) {
				button.transform.GetChild(1).GetChild(0).GetChild(0).GetChild(i).gameObject.GetComponent<Button>().interactable = true;
			}
		}
	}
	
	public void BuySequence() {
		am.TriggerEvent ("Play_MenuClickSounds");
		
		canvas.SetActive(false);
		
		conformationScreen.SetActive(false);
		// The flag is written before the beam and lock steps rerun, because both read it.
		PlayerPrefs.SetInt ("gameBought", 1);
		
		initializeLightBeam();
		LockLevels("Story", lastLevelFinished);
	}
	
	public void EnableConformationScreen(string level) {
		NotificationCenter.DefaultCenter.PostNotification(this, "EnabledConfirmationScreen");

		am.TriggerEvent ("Play_MenuClickSounds");
		conformationScreen.SetActive(true);
	}
	
	public void DisableConformationScreen() {
		NotificationCenter.DefaultCenter.PostNotification(this, "DisabledConfirmationScreen");

		am.TriggerEvent ("Play_MenuClickSounds");
		conformationScreen.SetActive(false);
	}
	
	private void localizeTextAndButtons() {
		// The language is loaded first so every text and button found afterwards refreshes from
		// it; FindObjectsOfType finds only active objects, which is why Start activates the
		// confirmation screen before calling this.
		LanguageManager.Instance.LoadLanguage(PlayerPrefs.GetString("Language"));
		
		LocalizedText[] localizedTexts = GameObject.FindObjectsOfType<LocalizedText>();
		
		LocalizeButtons[] localizedButtons = GameObject.FindObjectsOfType<LocalizeButtons>();
		
		foreach (LocalizedText text in localizedTexts) {
			text.LocalizeText();
		}
		
		foreach (LocalizeButtons button in localizedButtons) {
			button.LocalizeButton();
		}
	}
}
