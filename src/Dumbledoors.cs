using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections;

public class Dumbledoors : MonoBehaviour, Inputs
{
	public Transform mesh;

	private Transform interactionPoint;			// Used to access the interactionpoint of the door	
	private Transform insidePoint;				// Used to access the inside point of the door

	private PlayerController player;			// Used to access the player	
	private InputController inputController;	// Used to access the camera script

	private Animator doorAnimation;             // Used to acces the doors animation 	
	private Animator anim;                      // Used to acces the player animation	
	private Animator lennonAnim;                // Used to acces lennon animation	
    private Animator roofAnim;

	private AudioManager am;					// Used to acces the audiomanager	
	private CompanionController companion;		// Used to access the companions location

    private GameObject[] enemies;               // Used to acces the enemies for putting them to sleep

    private GameObject levelFinishedGUI;
    private GameObject prisonersImages;
    private GameObject[] settingsInLevel;
    private GameObject prisonersSavedText;
    private GameObject level1FinishedText;

    private DynamicCamera dcam;                // Used to acces the camera 
    private ParticleSystem[] pSystems;         // Used to pause particlesystem on the door

	private bool levelComplete = false;			// Used to check if level is complete for freezing the game after

	// Used to connect the amount of rescued prisoners for the end animation
	private int tempLocalPrisoners = 0; 		// Used to set the locale prisoners to
	private int rescuedPrisoners = 0;			// How many prisoners we rescue

	/// <summary>
	/// True marks the exit door that ends the level; false marks a door that only shows fail
	/// subtitles.
	/// </summary>
	public bool exit = true;                   // Used to see if this door is inside only (switch off) or outside (switch on)

	public int maxPrisoners;

	void OnDrawGizmos()
	{
		if (exit)
		{
			Gizmos.DrawIcon(transform.position + new Vector3(0, 1.25f, 0), "exit.png", true);
			
		}
		else 
		{
			Gizmos.DrawIcon(transform.position + new Vector3(0, 1.25f, 0), "entry.png", true);
		}
	}

	void Awake()
	{
        //Initializes the levelFinishedGUI Assigns GUI objects and sets visibility on or off
        initializeLevelFinishedGUI();

        // Sets the particlesystems in variable
        pSystems = GetComponentsInChildren<ParticleSystem>();

        // Exit doors get the material named EntryDoorMaterial.
        if (exit)
        {
            Material newMaterial = Resources.Load("Materials/EntryDoorMaterial") as Material;
            mesh.GetComponent<SkinnedMeshRenderer>().material = newMaterial;
        }
    }

	// Use this for initialization
	void Start () 
	{	
        dcam = GameObject.FindGameObjectWithTag("CameraContainer").GetComponent<DynamicCamera>();
        enemies = GameObject.FindGameObjectsWithTag("Enemy");
        interactionPoint = transform.FindChild("InteractionPoint");

		roofAnim = GameObject.FindGameObjectWithTag("Roof").transform.FindChild("RoofMeshParent").FindChild("roof").GetComponent<Animator>();

        insidePoint = transform.FindChild("InsidePoint");
		doorAnimation = GetComponentInChildren<Animator>();

        GameObject playerCache = (GameObject.FindGameObjectWithTag("Player"));
        if (playerCache != null)
        {
            player = playerCache.GetComponent<PlayerController>();
            anim = playerCache.GetComponentInChildren<Animator>();
        }

        am = GameObject.FindGameObjectWithTag("AudioController").GetComponent<AudioManager>();

        GameObject companionComp = GameObject.FindGameObjectWithTag("Companion");
        if (companionComp != null)
        {
            companion = companionComp.GetComponent<CompanionController>();
            lennonAnim = companionComp.GetComponentInChildren<Animator>();
        }

        inputController = GameObject.FindGameObjectWithTag("InputController").GetComponent<InputController>();
        // Only the Module layer is subscribed; the door collider has to sit on it.
        inputController.Subscribe(this, LayerMask.GetMask("Module"));
    }

	public void RescuePrisoner()
	{
		am.TriggerEvent("Play_RescueIcon");
		rescuedPrisoners ++;
	}
    private IEnumerator EnterDoor()
	{
		// The flag is set at once so a second tap during the sequence cannot restart it.
		if (!levelComplete)
		{
            levelComplete = true;

            // Disables playerinput and disables playercontrol
            inputController.disable();
            // Input and pathing are switched off so nothing moves the player during the scripted
            // sequence.
            player.GetComponent<NavMeshAgent>().enabled = false;

            // shows subtitles of the door on success
            ClickEvent[] eventList = GetComponents<ClickEvent>();
            if(eventList.Length != 0)
            {
                foreach(ClickEvent click in eventList)
                {
                    click.SubtitlesOnSucces();
                }
                
            }            

            // Plays finish soundeffect
            am.TriggerEvent("Play_Finish");
            
            // Zooms in on the player
            StartCoroutine(dcam.LookAt(player.transform, 1f));
            // LookAt runs alongside; the sequence waits only for the zoom.
            yield return StartCoroutine(dcam.Zoom(true));

            // Put every bot in the level to sleep
            foreach (GameObject enemy in enemies)
            {
                enemy.GetComponentInChildren<StatePatternEnemy>().activeBots = false;
            }

            am.TriggerEvent("Play_PrisonDoor");

            // Changes the door state
            doorAnimation.SetBool("open", true);
            anim.SetTrigger("EndLevel");

            // Plays particle systems from the door while the player happily smiles
            pSystems[0].Play();
            pSystems[1].Play();
            yield return new WaitForSeconds(1f);
            pSystems[0].Stop();
            pSystems[1].Stop();

            // Companion moves to the door and looks at the prisoners
            if (companion != null)
			{
                companion.MoveTo(interactionPoint.position, Toolbox.PlayerLookAt(companion.transform, insidePoint, 2f));
			}
			// The companion's look is passed into its MoveTo while the player's is waited on.
			yield return StartCoroutine(Toolbox.PlayerLookAt (player.transform, insidePoint, 2f));
			yield return new WaitForSeconds(0.2f);

			// Lennon happyness
			if (lennonAnim != null && companion.GetActivated())
			{
				lennonAnim.SetTrigger("Happy");
				am.TriggerEvent("Play_Lennon_Happy");
			}

            // Moves the player to the center of the door
            player.actionInProgress = true;
            yield return StartCoroutine(Toolbox.PlayerMoveTo(player.transform, insidePoint, 2.5f));
            // Height is pinned to 0.75 in the parent's space after the move.
            player.transform.localPosition = new Vector3(player.transform.localPosition.x, 0.75f, player.transform.localPosition.z);
            yield return new WaitForSeconds (0.2f);

			// Wait till Lennon is done moving
			if (companion != null)
			{
				// Waits until the companion stops so both are inside before the doors close.
				while (companion.moveInProgress) 
				{
					yield return null;
				}
			}

            // Same as the player just a check to see if Lennon is there. 
            if (companion != null && companion.GetActivated())
			{
				yield return StartCoroutine(companion.LerpTo(insidePoint, 5f));
				companion.transform.localPosition = new Vector3(companion.transform.localPosition.x, 0.75f, companion.transform.localPosition.z);
			}

            // Doors closed and level is done
            doorAnimation.SetBool("open", false);
            am.TriggerEvent("Play_ClosePrisonDoor");
            // The zoom back out runs during the 2 s wait rather than being waited on.
            StartCoroutine(dcam.Zoom(false));
            yield return new WaitForSeconds(2f);

            // Teleports the player out through the roof
            yield return StartCoroutine(TeleportOut());
            yield return new WaitForSeconds(2f);

            // Sets level completed shows coin corresponding with the way the player completed the level with and also directs to another level
            setLastLevelFinished();
        }       

        yield return null;
	}

    private IEnumerator TeleportOut()
    {
        // The agent is destroyed, not disabled; the player is never handed back to navigation
        // after this.
        Destroy(player.GetComponent<NavMeshAgent>());

        // Finds the roof and computes its transform
        Transform roof = GameObject.FindGameObjectWithTag("Roof").transform;
        Transform teleportTransform = roof.FindChild("Teleport");
        Transform lightbeam = teleportTransform.FindChild("LightBeam");
        Transform sparkles = teleportTransform.FindChild("Sparkles");

        // Open the roof and activate the release light
        roofAnim.SetTrigger("open");
        am.TriggerEvent("Play_OpenLock");

        // Zooms out and makes the beam of light to emerge from the player
        yield return StartCoroutine(Toolbox.MoveUpTo(dcam.transform, dcam.transform.position + Vector3.up * 6, 2.5f));

        // The beam stretches while it rises; both reach their ends in about 2 to 5 s.
        StartCoroutine(Elongate(lightbeam));

        yield return StartCoroutine(Toolbox.MoveUpTo(lightbeam, lightbeam.position + Vector3.up * 6, 5f));

        player.transform.position = teleportTransform.position;
        anim.SetTrigger("TeleportOut");

        StartCoroutine(Toolbox.PlayerLookAt(player.transform, dcam.transform, .1f));

        // Stops the camera from rotating
        dcam.rotateCamera = false;

        // Brings up the sparkles that lead up to the outside word.
        StartCoroutine(Toolbox.MoveUpTo(sparkles.transform, sparkles.transform.position + Vector3.up * 25f, 25f));

		StartCoroutine(Toolbox.MoveUpTo(player.transform, player.transform.position + Vector3.up * 25f, 25f));

        // Plays the shoot out sound when player goes into teleporter
        am.TriggerEvent("Play_CompleteLevelShootOut");

		if (companion != null)
		{
			lennonAnim.SetTrigger ("TeleportOut");
			// Parented to the player so the companion rises with the player's 25 unit climb.
			companion.transform.parent = player.gameObject.transform;
			companion.transform.position = new Vector3 (player.transform.position.x + 0.6f, player.transform.position.y - 1, player.transform.position.z);
			companion.ShotOut (rescuedPrisoners);
		}

        yield return null;
    }

    private void setLastLevelFinished()
    {
        // Set level string to int
        string loadedLevel = Application.loadedLevelName;
        // Expects the scene name to hold a three-digit number at characters 5 to 7; names shorter
        // or not numeric there throw.
        int levelNumb = Convert.ToInt32(loadedLevel.Substring(5, 3));
		Debug.Log("Converted level number: " + levelNumb);

		// Checks and sets the last finished level
		Debug.Log("preference" + PlayerPrefs.GetInt("LastLevelFinished", 0));

        // Checks if loaded level is in prefs else set according to loadedlevel
        if (levelNumb > PlayerPrefs.GetInt("LastLevelFinished", 0))
        {
            PlayerPrefs.SetInt("LastLevelFinished", levelNumb);
			Debug.Log("preference2" + PlayerPrefs.GetInt("LastLevelFinished", 0));
        }

        // Sets a local variable to the prefs var so i can resets it back to 0 in level screen (because else i dont show prisoners)
        tempLocalPrisoners = PlayerPrefs.GetInt("localPrisoners", 0);

        // Shows level completed gui
        levelFinishedGUI.SetActive(true);

        // Localizes level stats stuff
        localizeTextAndButtons();

        // Plays sound on mission complete
        am.TriggerEvent("Play_MissionCompleteScreen");

        // Checks if a Settingsmenu is in the scene and Closes it
        GameObject settingsMenu = GameObject.FindGameObjectWithTag("SettingsMenu");
        if (settingsMenu != null)
        {
            settingsMenu.SetActive(false);
        }

        // Closes all settings buttons in level
        foreach (GameObject button in settingsInLevel)
        {
            button.SetActive(false);
        }

        // Shows prisoners rescued images or shows quest done text
        if (maxPrisoners == 0) //disables prisonerimages to false and shows the text mission complete
        {
            prisonersSavedText.SetActive(false);
            level1FinishedText.SetActive(true);
            prisonersImages.SetActive(false);
        }
        
        // Shows the rescued prisoners with coins around them
        else
        {
            level1FinishedText.SetActive(false);           
        }

        // Show Prisoners rescued when gui is shown
        StartCoroutine(showRescuedPrisoner());

        // Check which prefs are lower and sets it to the prefs var
        if (PlayerPrefs.GetInt("Prisoners" + loadedLevel, 0) < tempLocalPrisoners)
        {
            PlayerPrefs.SetInt("Prisoners" + loadedLevel, tempLocalPrisoners);
        }

        // sets preferences
        PlayerPrefs.Save();
    }

    // Pops up the rescued prisoners with stars behind them
    private IEnumerator showRescuedPrisoner()
    {
        // runs for every prisoner
        for (int i = 0; i < tempLocalPrisoners; i++)
        {
            yield return new WaitForSeconds(0.4f);

            // Plays sound when prisoner is shown
            am.TriggerEvent("Play_MissionCompletePrisoner");

            // Assigns the prisoners on turns.
            prisonersImages.transform.GetChild(i).gameObject.GetComponent<Animator>().SetTrigger("Play");

            // Assigns the stars on turns. by the amount of prisoners rescued
            GameObject sprite = prisonersImages.transform.GetChild(i + 3).gameObject;
            sprite.SetActive(true);
            sprite.GetComponent<Animator>().SetBool("Play", true);
        }
    }

    // Initializes the levelFinishedGUI Assigns GUI objects and sets visibility on or off
    private void initializeLevelFinishedGUI()
    {
        // Sets the prisoners images GameObject
        prisonersImages = GameObject.FindGameObjectWithTag("PrisonersImages");
        levelFinishedGUI = GameObject.FindGameObjectWithTag("LevelFinished");
        settingsInLevel = GameObject.FindGameObjectsWithTag("openSettingsInLevel");
        prisonersSavedText = GameObject.FindGameObjectWithTag("PrisonersSavedText");
        level1FinishedText = GameObject.FindGameObjectWithTag("Level1FinishedText");

        // checks if door is entry or exit
        if (exit)
        {
            // enables/disables prison cell images according to how many prisoners are present
            for (int i = 0; i < prisonersImages.transform.childCount; i++)
            {
                if (i < maxPrisoners)
                {
                    // Disables the button component so they cant be clicked
                    prisonersImages.transform.GetChild(i).GetComponent<Button>().interactable = false;
                }
                else
                {
                    // Disables the gameobject so they cant be seen
                    prisonersImages.transform.GetChild(i).gameObject.SetActive(false);
                }
            }
        }
    }
	//When tapped
	public void Tap(RaycastHit hit, bool bHit)
    {
        // Tapped door must be this one and on the player's current floor.
        if (bHit && player != null && hit.transform.gameObject && hit.transform == transform && hit.transform.name == transform.name && hit.transform.gameObject.GetComponentInParent<FloorController>().floorNumber == player.GetFloorNumber())
        {
            if (exit)
            {
                // EnterDoor starts only once the player reaches the interaction point.
                player.MoveTo(this.gameObject, interactionPoint.position, EnterDoor());
            }
            else
            {
                // shows subtitles of the door on fail
                ClickEvent[] eventList = GetComponents<ClickEvent>();
                foreach(ClickEvent click in eventList)
                {
                    click.SubtitlesOnFail();
                }                
            }
        }
    }

    public void Hold(RaycastHit hit, bool bHit)
    {

    }

    public void Dragging(RaycastHit hit, bool bHit, Vector3 startPoint, Vector3 currentPoint)
    {

    }

    public void Released(InputController.InputType previousType)
    {

    }

	private IEnumerator Elongate(Transform item, float time = 2f)
	{
		float startTime = Time.time;
		float targetScale = 10;

		// Scales y from 2 to 10 over the given time, keeping x at 2.18 and z at 1.
		while (item.transform.localScale.y < targetScale)
		{
			Vector3 scale = Vector3.Lerp(new Vector3(2.18f, 2, 1), new Vector3(2.18f, targetScale, 1), Toolbox.TimeClamped(startTime, time) / time);
			item.transform.localScale = scale;
			yield return null;
		}
		yield return null;
	}

    //Used to change the labels on the 2 buttons according to localization
    private void localizeTextAndButtons()
    {
        // Language is reloaded from prefs so the newly shown screen's texts and buttons localize
        // correctly.
        LanguageManager.Instance.LoadLanguage(PlayerPrefs.GetString("Language"));

        LocalizedText[] locText = FindObjectsOfType<LocalizedText>();
        LocalizeButtons[] locButt = FindObjectsOfType<LocalizeButtons>();

        foreach (LocalizedText text in locText)
        {
            text.LocalizeText();
        }

        foreach (LocalizeButtons butt in locButt)
        {
            butt.LocalizeButton();
        }
    }
}
