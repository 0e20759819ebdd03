/*
 * A computer that wires only to doors and, when tapped, has the player and companion hack it to
 * toggle those doors. Wire messages from doors fill connectedTo between floor rotations. After
 * each rotation stops, DelayandCheck sets the on/off animation and sound from that list. A tap on
 * the player's own floor walks the player over and runs ActiveComputer, which hands
 * CompanionHackComputer to the companion. That coroutine activates every linked door and, when
 * cinematicObject is set, plays a camera cinematic once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/*
Changes and added functionality to WirePart
 */
public class ComputerScript : WirePart, IFloorCallbacks, Inputs
{
    public Transform cinematicObject;
    /// <summary>
    /// Doors whose wire message reached this computer, kept free of duplicates. It starts empty and
    /// is emptied again after a rotation that brought no message.
    /// </summary>
    public IList<GameObject> connectedTo;
    private InputController inputController;

    private PlayerController player;
    private GameObject companion;
    private CompanionController companionController;
    private Transform interactionPoint;
    private Transform lennonPoint;
    /// <summary>
    /// Set by SendMessage when a door answers and cleared when a floor starts rotating, so
    /// FloorStopRotating can tell whether the links survived the turn.
    /// </summary>
    private bool gotMessage = false;
	private Animator playerAnim;
	private Animator comAnim;
	private DynamicCamera dcam;
    /// <summary>
    /// Static, so it is shared by every computer: once any computer finishes the cinematic, no
    /// computer plays it again while this stays true.
    /// </summary>
    private static bool bCinematicHasPlayed = false;

	private float BsearchRange = 0.8f;

	/// <summary>
	/// Guards the hacking wait so a second tap during a hack does not start another wait;
	/// CompanionHackComputer clears it when it finishes.
	/// </summary>
	private bool isBeingHacked = false;

	/// <summary>
	/// Reports 0.8 as this part's search range, wider than a Door's 0.3.
	/// </summary>
	protected override float getSearchRange() { return BsearchRange; }

	// Use this for initialization
	void Start () 
    {
		base.Start ();
        connectedTo = new List<GameObject>();
        interactionPoint = transform.FindChild("InteractionPoint");
        lennonPoint = transform.FindChild("LennonPoint");
        //Grab player and lock input check
        player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>();
		playerAnim = GameObject.FindGameObjectWithTag ("Player").GetComponentInChildren<Animator>();
        inputController = GameObject.FindGameObjectWithTag("InputController").GetComponent<InputController>();
        // Registers for taps on the WireBox, Module and Floor layers; Tap then keeps only hits on
        // this computer's own transform.
        inputController.Subscribe(this, LayerMask.GetMask("WireBox", "Module", "Floor"));
        companion = GameObject.FindGameObjectWithTag("Companion");
		dcam = GameObject.FindGameObjectWithTag("CameraContainer").GetComponent<DynamicCamera>();
		comAnim = GetComponentInChildren<Animator> ();
        // The companion is optional; every later use checks companionController for null first.
        if (companion != null)
        {
            companionController = companion.GetComponent<CompanionController>();
        }
        // Sets the initial on/off look once the wire messages from Start have had time to arrive.
        StartCoroutine(DelayandCheck());
    }


    /// <summary>
    /// Only messages whose end point carries a Door count as links; other end points pass through
    /// the base handling alone.
    /// </summary>
    public override void SendMessage(List<GameObject> hasRecieved, GameObject endPoint)
    {
        base.SendMessage(hasRecieved, endPoint);
        if (endPoint.GetComponent<Door>() != null)
        {
            gotMessage = true;
            if (!connectedTo.Contains(endPoint))
            {
                connectedTo.Add(endPoint);
            }

        }
    }

    public IEnumerator ActiveComputer()
    {
        // Sends the companion to its spot first, with no follow-up coroutine, while the player
        // turns to face the computer.
        if (companionController != null) companionController.MoveTo(lennonPoint.position, null);
        yield return StartCoroutine(Toolbox.PlayerLookAt(player.transform, this.transform));

        // Success needs at least one linked door and an activated companion; anything else falls
        // to the error sound and fail subtitles below.
        if (connectedTo.Count > 0 && companionController != null && companionController.GetActivated())
        {
			if(GetComponent<ClickEvent>() != null)
			{
				GetComponent<ClickEvent>().SubtitlesOnSucces();
			}
            if (companionController != null && companionController.GetActivated())
            {
                companionController.MoveTo(lennonPoint.position, Toolbox.PlayerLookAt(companion.transform, this.transform));
            }

			//Boolean check to see if cinematic cam has played or not
            if (cinematicObject != null && !bCinematicHasPlayed)
            {
				inputController.disable ();

                StartCoroutine(dcam.LookAt(this.transform.parent, 0.5f, false));
				yield return StartCoroutine(dcam.Zoom (true));

            }
			playerAnim.SetTrigger("SavePrisoner");

            if (companionController != null && companionController.GetActivated())
            {
                
                comAnim.SetBool("computerHacking", true);
				// The companion walks to its spot and then runs CompanionHackComputer, which does
				// the door toggling and camera return.
				companionController.MoveTo(lennonPoint.position, CompanionHackComputer());
				if(!isBeingHacked)
				{
					isBeingHacked = true;
					// During the cinematic this waits for the companion to finish. Otherwise it
					// waits 2 seconds and starts the companion wait without blocking, so the
					// hacking animation stops after those 2 seconds.
					if (cinematicObject != null && !bCinematicHasPlayed)
					{
						yield return StartCoroutine(companionController.WaitForCompanion());
					}
					else
					{
						yield return new WaitForSeconds(2);
						StartCoroutine(companionController.WaitForCompanion());
					}
                    comAnim.SetBool("computerHacking", false);
				}

            }
        }
        else
		{
			am.TriggerEvent("Play_Error_Rotation");
			if(GetComponent<ClickEvent>() != null)
			{
				GetComponent<ClickEvent>().SubtitlesOnFail();
			}
        }
        

        yield return null;
    }

    /// <summary>
    /// Runs after the companion reaches its spot. An activated companion performs the hack and then
    /// toggles every linked door; otherwise only a pending cinematic zoom is undone.
    /// </summary>
    IEnumerator CompanionHackComputer()
    {
        if (companionController.GetActivated())
        {
            yield return StartCoroutine(companionController.PerformHack());
            if(cinematicObject != null && !bCinematicHasPlayed)
            {
                // Turns the camera to cinematicObject so the door change is seen during the first
                // cinematic.
                yield return StartCoroutine(dcam.LookAt(cinematicObject, 0.8f, false));
            }

            if (connectedTo.Count != 0)
            {
				if (cinematicObject != null && !bCinematicHasPlayed) {
					yield return new WaitForSeconds(0.5f);
				}
                foreach (GameObject connection in connectedTo)
                {
                    // connectedTo holds only Door objects, so Activate toggles each door's field.
                    connection.GetComponent<Activateable>().Activate();
                }
				if (cinematicObject != null && !bCinematicHasPlayed)
                {
                    yield return new WaitForSeconds(1.5f);
                    //return camera
                    StartCoroutine(dcam.LookAt(player.transform, 0.8f, true));
                    yield return StartCoroutine(dcam.Zoom(false));
                    // Set only after the camera has returned and zoomed out, so the whole sequence
                    // runs before the cinematic is marked played.
                    bCinematicHasPlayed = true;
                }
            }
            //if there are no connections
            else
            {
				am.TriggerEvent("Play_Error_Rotation");
                

            }
        }
		//if companion doesnt solve the computer
		else if (cinematicObject != null && !bCinematicHasPlayed)
        {
            yield return StartCoroutine(dcam.Zoom(false));
        }
        
		// Cleared on every path through this coroutine, so the computer can be hacked again.
		isBeingHacked = false;
        yield return null;
    }

    IEnumerator DelayandCheck()
    {
        // Waits 0.11 s so wire messages sent after a rotation stops reach connectedTo before it is
        // read.
        yield return new WaitForSeconds(0.11f);
        if (connectedTo.Count > 0)
        {
            comAnim.SetBool("computerActive", true);
            am.TriggerEvent("Play_ComputerTurnOn");
        }
        else
        {
            comAnim.SetBool("computerActive", false);
            am.TriggerEvent("Play_ComputerTurnOff");
        }

    }


	

	/// <summary>
	/// Because the class lists IFloorCallbacks itself, calls through that interface reach this
	/// method, which runs the base handling first.
	/// </summary>
	public new void FloorStopRotating(int floorNumber, bool clockwise)
	{
		base.FloorStopRotating (floorNumber, clockwise);
		// With no door message since rotation began, the old links are dropped; the list is
		// replaced rather than cleared.
		if (!gotMessage)
		{
			connectedTo = new List<GameObject> ();
		}
        StartCoroutine(DelayandCheck());
    }

	public new void FloorStartRotating(int floorNumber, bool clockwise)
	{
		base.FloorStartRotating (floorNumber, clockwise);
		// Resets the flag so only messages received during this rotation keep the links.
		gotMessage = false;
	}

	protected override void InactiveWireColor() 
	{
	}
	protected override void ActiveWireColor() 
	{
	}

    protected override bool validConnection(GameObject endPoint)
    {
        // Only objects with a Door component are valid wire targets.
        return endPoint.GetComponent<Door>() ? true : false;
    }

    public void Tap(RaycastHit hit, bool bHit)
    {
        // The hit must be this computer and its FloorController must report the player's floor
        // number; taps from other floors are ignored.
        if (bHit && hit.transform == this.transform && hit.transform.gameObject.GetComponentInParent<FloorController>().floorNumber == player.GetFloorNumber())
        {
            // The player walks to the interaction point, and the ActiveComputer coroutine is
            // passed along to run there.
            player.MoveTo(this.gameObject, interactionPoint.position, ActiveComputer());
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
}
