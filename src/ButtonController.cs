/*
 * Drives a vertical level-select list: it collects the level buttons, orders them, locks those
 * past lastLevelFinished, and each frame snaps the panel so the button nearest the center sits in
 * the middle unless the player is dragging. On start it scrolls to the last finished level and
 * parks the spaceship on that button, then glides it to the next one. StartDrag and EndDrag must
 * be wired to the scroll events, since the dragging flag both pauses the snapping and ends the
 * start-up scroll.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ButtonController : MonoBehaviour {
	public RectTransform panel; //drag and drop the panel: this panel should contain all the buttons; it will be necessary to scroll up and down
	public Button[] buttons; //all levels as buttons
	public RectTransform center; //the center of the screen; important because we need to calculate the pos

	public GameObject spaceship; //spaceship
	public int lastLevelFinished; //levels started (defaultwise: 1)

	private float[] distance; //the distance from the center to the buttons
	private bool dragging = false;
	private int buttonDistance; //distance between buttons
	//Number of the current level if scrolled

	private int minButtonNum;

	Vector3 localPosition;

	void Start () {
		// Order matters: all lock images are hidden first so LockLevels only re-enables those of
		// locked levels, and buttons must be gathered before locking or measuring spacing, which
		// needs at least two buttons.
		HideLockImages (); //hide images
		GetAllLevelButtons (); //get all buttons
		LockLevels(); //locks and unlocks levels
		// get the distance between buttons
		buttonDistance = (int)Mathf.Abs(buttons[1].GetComponent<RectTransform>().anchoredPosition.y - buttons[0].GetComponent<RectTransform>().anchoredPosition.y);
		
		int buttonLength = buttons.Length;
		
		distance = new float[buttonLength];

		if (lastLevelFinished > 0) {
			// remember Spaceship position
			localPosition = spaceship.transform.localPosition;
			//hardcode jump to current level
			int position = (lastLevelFinished - 1) * -buttonDistance;
			StartCoroutine(LerpToButtonStart(position));
			//set Spaceship to Button: Spaceship has to be child of LevelButton so that it can scroll together with panel
			spaceship.transform.SetParent(buttons [lastLevelFinished - 1].transform.GetChild(0).transform);
			// The ship is placed relative to the finished level's button, then reparented;
			// SetParent keeps the world position, so the ship stays put until MoveSpaceship glides
			// it to the next button, or to the final button when none follows.
			spaceship.transform.position = spaceship.transform.parent.position + localPosition;

			if (lastLevelFinished > (buttons.Length - 1)) {
					spaceship.transform.SetParent (buttons [buttons.Length - 1].transform.GetChild(0).transform);
			} else {
					spaceship.transform.SetParent (buttons [lastLevelFinished].transform.GetChild(0).transform);
			}
			StartCoroutine (MoveSpaceship ());
		}
	}

	void Update () {
		for(int i = 0; i < buttons.Length; i++) 
		{ //calculate the minimum distance between button and center -> in the middle
			distance[i] = Mathf.Abs(center.transform.position.y - buttons[i].transform.position.y);

		}
		
		float minDistance = Mathf.Min(distance);
		
		for(int i = 0; i < buttons.Length; i++) {
			
			// On ties the later index wins, because the loop keeps overwriting minButtonNum.
			if(minDistance == distance[i]) { //set the right button number to the corresponding distance
				               minButtonNum = i;
			}
		}

		if(!dragging) { //dragging off and scroll to the middle
			LerpToButton(minButtonNum * -buttonDistance);
		}
   
	}
	//Lerp in-game
	void LerpToButton(int position) {

        
		// The factor is a share of the remaining gap, about 0.17 at 60 fps, so the panel slows as
		// it nears the target; Lerp clamps the factor at 1, so it never overshoots.
		float newY = Mathf.Lerp(panel.anchoredPosition.y, position, Time.deltaTime*10f); //jump back to jump back to the center of the button
        
		Vector2 newPosition = new Vector2(panel.anchoredPosition.x, newY);

        
		panel.anchoredPosition = newPosition;
	}

	//Lerp while starting application
	public IEnumerator LerpToButtonStart(int position) {
		//wait till the right position is reached or the player drags the list
		while (!dragging && !Mathf.Approximately(panel.anchoredPosition.y, position))
		{
			LerpToButton(position);
			yield return null;
		}

	}
	//when drag -> true
	public void StartDrag()
	{
		dragging = true;
	}
	//when drag -> false
	public void EndDrag()
	{
		dragging = false;
	}
	//Lerp spaceship
	public IEnumerator MoveSpaceship() {
		//wait till the right position is reached
		while ((spaceship.transform.position != spaceship.transform.parent.position + localPosition))
		{
			// A factor of deltaTime covers about a sixtieth of the remaining gap per frame at 60
			// fps; the loop ends when the positions compare equal, which Vector3's approximate
			// equality allows.
			spaceship.transform.position = Vector3.Slerp(
				spaceship.transform.position,
				spaceship.transform.parent.position+localPosition,
				Time.deltaTime*1f);
			yield return null;
		}

	}
	//Returns all Buttons from scene
	public void GetAllLevelButtons() 
	{
			GameObject[] levelButtons = GameObject.FindGameObjectsWithTag("LevelButton");

		buttons = new Button[levelButtons.Length];
		string[] buttonNames = new string[levelButtons.Length];

			for (int i = 0; i < buttons.Length; i++) 
			{
				buttons [i] = levelButtons [i].GetComponent<Button>();
				buttonNames [i] = levelButtons [i].name;
			} 

		// The tag search returns buttons in no set order, so names and buttons are sorted
		// together; names compare as text, so "10" comes before "2".
		System.Array.Sort(buttonNames, buttons);

	}
	//Hide locked 
	public void HideLockImages() 
	{
		GameObject[] lockedImages = GameObject.FindGameObjectsWithTag("LockedLevel");
		for(int i = 0; i<lockedImages.Length; i++)
		{
			lockedImages [i].GetComponent<Image> ().enabled = false;
		} 
	}
	//Locks all levels that are locked and shows lock image
	public void LockLevels() 
	{
		for (int i = 0; i < buttons.Length; i++) 
		{
			// The index is compared with lastLevelFinished directly, so with 2 levels finished,
			// indices 0 to 2 stay playable: the finished ones plus the next.
			if (i > lastLevelFinished)
			{
				//Lock level -> no interaction possible
				buttons [i].enabled = false;
				//Show locked image of level if it exists
				foreach (Transform child in buttons[i].transform.GetChild(0))
				{
						Image image = child.GetComponent<Image> ();
						if (image != null && child.CompareTag("LockedLevel") )
						{
								image.enabled = true;
						}
				}
			}
		}
	}
}
