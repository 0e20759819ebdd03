/*
 * Handles scene changes from UI buttons and keeps progress flags in PlayerPrefs: AccessPaidLevel,
 * gameFinished and ThankYouScreen, read alongside LastFreeLevel and gameBought. nextLevel works
 * out the next level from a current scene name such as "Level004". It then goes to the level
 * picker in three cases: the game is finished, the next level needs purchase, or no such scene
 * exists.
 */
using UnityEngine;
using System;

public class LevelPicker : MonoBehaviour {
	protected AudioManager am;
	private string[] allScenes;

	// Use this for initialization
	void Start () {
		am = GameObject.FindGameObjectWithTag("AudioController").GetComponent<AudioManager>();
		
		// This scene list is what nextLevel checks a computed level name against.
		allScenes = FindObjectOfType<ReadSceneNames>().scenes;
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void OpenURL(string url) {
		Application.OpenURL(url);
	}

	public void loadLevel(int i) {
		Application.LoadLevel(i);
	}

	public void loadLevel (string name) {
		// Allow users to play paid levels from the beginning
		if (name == "LevelPicker"){
			// Going back to the picker clears the paid-level and thank-you flags. Leaving from
			// Level009 also marks the game as finished.
			PlayerPrefs.SetInt("AccessPaidLevel", 0);
			if(Application.loadedLevelName == "Level009"){
				PlayerPrefs.SetInt("gameFinished", 1);
			}
			PlayerPrefs.SetInt("ThankYouScreen", 0);
		}
		
		// The flags are saved before the scene changes.
		PlayerPrefs.Save();
		Application.LoadLevel(name);
	}

	public void restartLevel () {
		Application.LoadLevel(Application.loadedLevel);
	}
	
	public void nextLevel() {
		string nameOfCurrentLevel = Application.loadedLevelName;
		// Only names of eight characters or fewer are handled. The three characters after "Level"
		// are read as a number, so "Level004" gives 4 and the next level is 5.
		if (nameOfCurrentLevel.Length <= 8){
			int nameOfNextLevel = Convert.ToInt32(nameOfCurrentLevel.Substring(5, 3) ) + 1;
			string sNameOfNextLevel = nameOfNextLevel.ToString();

			if(Application.loadedLevelName == "Level009"){
				PlayerPrefs.SetInt("gameFinished", 1);
				PlayerPrefs.SetInt("ThankYouScreen", 1);
				Application.LoadLevel("LevelPicker");
			}
			// If the next level is a paid level
			else if (PlayerPrefs.GetInt("LastFreeLevel") == (nameOfNextLevel -1) && PlayerPrefs.GetInt("gameBought") == 0){
				PlayerPrefs.SetInt("AccessPaidLevel", 1);
				Application.LoadLevel("LevelPicker");
			} 
			// Otherwise find if the next level exists and load it
			else{
				PlayerPrefs.SetInt("AccessPaidLevel", 0);

				string zeroes = string.Empty;
				// The number is padded to three digits: 5 becomes "Level005" and 12 becomes
				// "Level012".
				if (sNameOfNextLevel.Length == 1){
					zeroes = "00";
				}
				else if (sNameOfNextLevel.Length == 2){
					zeroes = "0";
				}
				string nextLevel = "Level" + zeroes + sNameOfNextLevel;

				foreach (string level in allScenes){
					if (level == nextLevel){
						Application.LoadLevel(nextLevel);
						return;
					}
				}
				// No scene with the computed name exists, so the player falls back to the picker.
				PlayerPrefs.SetInt("AccessPaidLevel", 0);
				Application.LoadLevel("LevelPicker");
			}
		}
	}
}
