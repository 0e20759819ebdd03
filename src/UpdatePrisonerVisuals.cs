using UnityEngine;
using UnityEngine.UI;
//sets prisoners (highlighted) depending on how many you have captured
public class UpdatePrisonerVisuals : MonoBehaviour {


    // Use this for initialization
    void Start () {
		
		LevelThumbnails levelThumbnails = GetComponent<LevelThumbnails>();
		string levelName = levelThumbnails.levelName;
		int prisonerCount = levelThumbnails.prisonerCount;

		//Make all prisoners greyed out to start with
		for (int i = 0; i < prisonerCount; i++) {
			// Child 1/0/0 holds one button per prisoner, so prisonerCount must not exceed its
			// child count.
			transform.GetChild (1).GetChild (0).GetChild(0).GetChild (i).gameObject.GetComponent<Button>().interactable = false;
			}//end for

		//Special case where there are no prisoners
		if (prisonerCount == 0) {
			// With no prisoners the icons are hidden rather than greyed out.
			for(int i = 0; i < transform.GetChild(1).GetChild (0).GetChild(0).childCount; i++)
			{
				transform.GetChild (1).GetChild (0).GetChild(0).GetChild(i).gameObject.SetActive(false);
			}//end for
		}

		// Uses the key "Prisoners" + levelName, defaulting to 0 with nothing highlighted. The
		// saved count must not exceed the number of buttons.
		int numOfRescuedPrisoners = PlayerPrefs.GetInt ("Prisoners" + levelName, 0);


		//Make the prisoner pictures that the player saved interactable and highlighted
		for (int i = 0; i < numOfRescuedPrisoners; i++) {
			transform.GetChild (1).GetChild (0).GetChild(0).GetChild (i).gameObject.GetComponent<Button>().interactable = true;
		}
    }
	
	// Update is called once per frame
	void Update () {


    }
}
