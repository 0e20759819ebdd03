/*
 * Shows the loaded scene's level number in this object's Text, read from fixed character positions
 * in any scene name containing "Level" other than LevelPicker.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUILevelName : MonoBehaviour {

    Text levelNumber;
    string levelName;
    string prefix = string.Empty;

	// Use this for initialization
	void Start () {
        levelNumber = GetComponent<Text>();
        levelName = Application.loadedLevelName;
        int separatedName = 0;
		if (levelName != "LevelPicker" && levelName.Contains("Level")) {
			if(levelName.Length <= 8){
				// Names of up to 8 characters hold the number at index 5, so "Level012" gives 12.
				// Longer names read the number at index 8 and put the index-5 group in front, so
				// "Level001002" shows "1-2".
				separatedName = System.Convert.ToInt32(levelName.Substring(5,3));
			}else{
				separatedName = System.Convert.ToInt32(levelName.Substring(8,3));
				prefix = System.Convert.ToInt32(levelName.Substring(5,3)) + "-";
			}
        }
        // Other scenes show "0", because the prefix stays empty and separatedName stays 0.
        levelNumber.text = prefix+""+ separatedName;
    }
}
