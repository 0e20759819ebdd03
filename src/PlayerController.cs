/*
 * Moves the player over the current floor's NavMesh in response to taps, draws the planned path
 * with a LineRenderer, and runs an optional action coroutine once the player arrives. Start wires
 * the component to the input controller, the floor manager and the notification center. MoveTo is
 * the central entry point: it sets the agent destination, draws the path and starts AreWeThereYet,
 * which waits for arrival, sets actionInProgress, runs the action and then calls ActionDone. A
 * request made while an action runs, or without an agent, is stored in queuedAction, and
 * ActionDone replays it. Floor rotation disables the agent, panning notifications suppress arrival
 * actions, and KillPlayer removes the agent, plays a death animation and reloads the level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class PlayerController : Teleportable, IFloorCallbacks, Inputs
{
    /// <summary>
    /// Counted up in OnCollisionEnter for each object tagged "Collectable" that the player touches.
    /// </summary>
    public float collectables = 0;
    public float walkSpeed = 2.5f;
    public float runSpeed = 4;
    /// <summary>
    /// Found by the "FadeImg" tag in Start; when it is absent, death reloads the level without a
    /// fade.
    /// </summary>
    [HideInInspector]

    public ScreenFader screenFader;
    public float timeToFade = 1.0f;
    /// <summary>
    /// Holds the path-fade coroutine started on arrival; MoveTo stops it so that a newly drawn path
    /// line is not faded out.
    /// </summary>
    [HideInInspector]
    public Coroutine corou;
    public Color c1 = Color.blue;
    public Color c2 = Color.blue;
    /// <summary>
    /// When false, moves happen without the destination marker and without the click sound.
    /// </summary>
    public bool showMarker = true;

    FloorManager floorManager;
    InputController inputController;
    NavMeshAgent navigationAgent;
    Animator anim;
    Animator lennonAnim;
    CompanionController companionController;
    DrawPhysicsLine phyLine;
    private AudioManager am;
    int floorNumber;
    GameObject destinationMarker;
	public Material mat;
    public LineRenderer line;
    public GameObject companion;

    DynamicCamera dcam;
    Coroutine distanceRoutine;
    
    /// <summary>
    /// True from arrival until ActionDone. While it is set, MoveTo stores requests instead of
    /// moving, and PlayerAnimation stops updating its velocity parameter.
    /// </summary>
    public bool actionInProgress = false;

    /// <summary>
    /// Shows or hides the Glove sprite through GloveActive; OnValidate routes inspector edits
    /// through the same setter.
    /// </summary>
    [SerializeField] private bool gloveActive = true;
    /// <summary>
    /// Set by the panning notifications. If it is true when the player arrives, the action is
    /// skipped, but ActionDone still runs.
    /// </summary>
    bool floorIsPanning;
    GameObject glove;
    DestinationMarkerController dmc;
    /// <summary>
    /// Module of the last move that started. A replayed request for the same module is dropped
    /// instead of being run again.
    /// </summary>
    GameObject lastModule;
    /// <summary>
    /// Single-slot queue: a later request overwrites an earlier one, and it counts as empty while
    /// action is null.
    /// </summary>
    Action queuedAction = new Action();

    private struct Action
    {
        public Vector3 destination;
        public IEnumerator action;
        public GameObject module;
    }

    /// <summary>
    /// Unity calls this in the editor when inspector values change, so the sprite follows the
    /// checkbox without entering play mode.
    /// </summary>
    private void OnValidate()
    {
        GloveActive = gloveActive;
    }

    public bool GloveActive
    {
        get
        {
            return gloveActive;
        }
        set
        {
            gloveActive = value;
            // The glove is looked up lazily because OnValidate can run in the editor before Start
            // has cached it.
            if (glove == null)
            {
                glove = GameObject.FindGameObjectWithTag("Glove");
            }
            if (glove != null)
            {
                glove.GetComponent<SpriteRenderer>().enabled = gloveActive;
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        GameObject.FindGameObjectWithTag("VegaSpark").GetComponent<ParticleSystem>().Stop();
        PlayerPrefs.SetInt("AlwaysRun", 1);
        if (GameObject.FindGameObjectWithTag("FadeImg") != null)
            screenFader = GameObject.FindGameObjectWithTag("FadeImg").GetComponent<ScreenFader>();

        line = GetComponent<LineRenderer>();
		line.material = mat;
        line.SetColors(Color.cyan, Color.cyan);
        line.SetWidth(0.3f, 0.3f);
        phyLine = gameObject.AddComponent<DrawPhysicsLine>();
        am = GameObject.FindGameObjectWithTag("AudioController").GetComponent<AudioManager>();
        floorManager = GameObject.FindGameObjectWithTag("FloorManager").GetComponent<FloorManager>();
        inputController = GameObject.FindGameObjectWithTag("InputController").GetComponent<InputController>();
        // Passes a mask of the Floor, Module and Wall layers together with this receiver; Tap acts
        // only on Floor hits.
        inputController.Subscribe(this, LayerMask.GetMask("Floor", "Module", "Wall"));
        floorManager.Subscribe(this);
        navigationAgent = GetComponent<NavMeshAgent>();
        anim = GetComponentInChildren<Animator>();
        // The cached floor number changes only when UpdateFloorNumber is called again, for example
        // after the player is moved under another floor.
        UpdateFloorNumber();
        dcam = GameObject.FindGameObjectWithTag("CameraContainer").GetComponent<DynamicCamera>();

        glove = GameObject.FindGameObjectWithTag("Glove");
        glove.GetComponent<SpriteRenderer>().enabled = gloveActive;

        dmc = GameObject.FindGameObjectWithTag("DestinationMarker").GetComponent<DestinationMarkerController>();

        // Looked up by name. Without a companion, companionController and lennonAnim stay null,
        // and KillPlayer skips the companion's death trigger.
        companion = GameObject.Find("Companion");
        if (companion != null)
        {
            companionController = companion.GetComponent<CompanionController>();
            lennonAnim = companion.GetComponentInChildren<Animator>();
        }

        NotificationCenter.DefaultCenter.AddObserver(this, "FloorPanning");
        NotificationCenter.DefaultCenter.AddObserver(this, "FloorPanningStarted");
        NotificationCenter.DefaultCenter.AddObserver(this, "FloorPanningStopped");

        // Only sets the parameter when the glove is active; it is never reset to 0 here.
        if (gloveActive)
            anim.SetFloat("HasGlove", 1);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void UpdateFloorNumber()
    {
        floorNumber = GetComponentInParent<FloorController>().floorNumber;
    }

    public int GetFloorNumber()
    {
        return floorNumber;
    }

    /// <summary>
    /// Move requested by a module: sender is passed as the module to the main overload, and the
    /// marker is then shown at the sender. The marker and the sound appear even when the move was
    /// queued or refused.
    /// </summary>
    public Coroutine MoveTo(GameObject sender, Vector3 destination, IEnumerator routine = null)
    {
        Coroutine corou = MoveTo(destination, routine, sender);

        //Test for the marker
        if (dmc != null && showMarker)
        {
            am.TriggerEvent("Play_ScreenClick");
            dmc.ShowMarker(sender, Quaternion.Euler(90, 0, 0));
        }
        return corou;
    }

    /// <summary>
    /// Returns the arrival coroutine only when a routine is given and the agent is enabled;
    /// otherwise it returns null. The request is queued only when an action is running or there is
    /// no agent.
    /// </summary>
    public Coroutine MoveTo(Vector3 destination, IEnumerator routine = null, GameObject module = null, bool bQueuedAction = false)
    {
        if (!actionInProgress && navigationAgent != null)
        {
            // This applies only to replays from ActionDone. If the queued module is the one just
            // visited, the queue is cleared and nothing moves, so that module's action does not
            // run twice in a row.
            if (bQueuedAction && module != null && lastModule != null)
            {
                if (module == lastModule)
                {
                    ClearActionQueue();
                    return null;
                }
            }

            // With the agent disabled, for example while its floor rotates, the request is neither
            // executed nor queued.
            if (navigationAgent.enabled)
            {
                // Stops the previous arrival watcher so that its action never runs at the old
                // destination.
                if (distanceRoutine != null)
                { StopCoroutine(distanceRoutine); }

                lastModule = module;
                dcam.rotateCamera = true;
                navigationAgent.speed = runSpeed;
                navigationAgent.SetDestination(destination);
                if (corou != null)
                {
                    StopCoroutine(corou);
                }
                // Starting this coroutine runs it at once up to its first yield, so the path is
                // computed and drawn in this frame.
                StartCoroutine(getPath(destination));
                if (distanceRoutine != null && companionController != null && !companionController.actionInProgress)
                { StopCoroutine(distanceRoutine); }
                // Without a routine no arrival watcher starts, so actionInProgress stays false for
                // a plain move.
                if (routine != null)
                    return distanceRoutine = StartCoroutine(AreWeThereYet(destination, routine));
            }
        }
        else
        {
            queuedAction = new Action();
            queuedAction.destination = destination;
            // A null routine becomes DoesNothing, because ActionDone replays only when action is
            // not null.
            queuedAction.action = routine ?? DoesNothing();
            queuedAction.module = module;
        }
        return null;
    }

    public void ClearActionQueue()
    {
        queuedAction = new Action();
    }

    /// <summary>
    /// Polls each frame until the horizontal distance is below 0.2; height is ignored. A player at
    /// (1, 0.75, 1) heading for (1.1, 0, 1.1) is about 0.14 away and counts as arrived. While the
    /// agent is disabled the loop keeps waiting, even if the player is close.
    /// </summary>
    IEnumerator AreWeThereYet(Vector3 destination, IEnumerator routine)
    {
        // If the agent is off the mesh or disabled at the start, the wait and the action are
        // skipped and ActionDone is called directly.
        if (navigationAgent.isActiveAndEnabled && navigationAgent.isOnNavMesh)
        {
            while (!(navigationAgent.isActiveAndEnabled) || Vector3.Distance(new Vector3(navigationAgent.transform.position.x, 0, navigationAgent.transform.position.z), new Vector3(destination.x, 0, destination.z)) >= 0.2f)
            {
                yield return null;
            }

            if (!floorIsPanning)
            {
                actionInProgress = true;//start action, begin "cinematic"
                anim.SetFloat("velocity", 0); //stops movement


                // Fades the path line while the action plays.
                corou = StartCoroutine(RemovePath());

                yield return StartCoroutine(routine);//wait for action to be completed

                inputController.enable();//enable new input, added so the designers can't dig through the walls (!)
            }
        }
        // Reached on every path, so the flag is cleared and a queued request is replayed even when
        // the action was skipped.
        ActionDone();
    }

    IEnumerator DoesNothing()
    {
        yield return null; //used for when the player has only moved and an action has to be specified
    }

    /// <summary>
    /// The queue is cleared before the replay, so MoveTo can store a new request in the empty slot
    /// if it needs to.
    /// </summary>
    public void ActionDone()
    {
        actionInProgress = false;
        if (navigationAgent != null)
        {
            navigationAgent.enabled = true;//enable NavMeshAgent
        }


        if (queuedAction.action != null)
        {
            Action qa = queuedAction;
            ClearActionQueue();
            MoveTo(qa.destination, qa.action, qa.module, true);
        }
    }

    /// <summary>
    /// Only a complete path counts as reachable; the result is false when the agent is off the mesh
    /// or disabled.
    /// </summary>
    public bool isDestinationReachable(Vector3 destination)
    {
        NavMeshPath path = new NavMeshPath();
        if (navigationAgent.isOnNavMesh && navigationAgent.isActiveAndEnabled)
        {
            navigationAgent.CalculatePath(destination, path);
            if (path.status == NavMeshPathStatus.PathPartial || path.status == NavMeshPathStatus.PathInvalid)
            {
                return false;
            }
            return true;
        }
        return false;
    }

    public void FloorStartRotating(int floorNumber, bool clockwise)
    {
        if (GetFloorNumber() == floorNumber)
        {
            // Disabling the agent freezes navigation while the player's floor turns; the path line
            // is hidden as well.
            navigationAgent.enabled = false;
            line.enabled = false;
        }
    }

    public void FloorStopRotating(int floorNumber, bool clockwise)
    {
        if (GetFloorNumber() == floorNumber)
        {
            navigationAgent.enabled = true;
            // Setting the destination to the current position keeps the agent from resuming toward
            // its old target after the rotation.
            navigationAgent.SetDestination(transform.position);
        }
    }

    public void Tap(RaycastHit hit, bool bHit)
    {
        if (bHit)
        {
            // Compares the hit layer's bit with the Floor mask, so Module and Wall hits are
            // ignored here.
            if (1 << hit.transform.gameObject.layer == LayerMask.GetMask("Floor"))
            {
                if (hit.transform.gameObject.GetComponentInParent<FloorController>() != null && hit.transform.gameObject.GetComponentInParent<FloorController>().floorNumber == GetFloorNumber())
                {
                    Vector3 tapPos = hit.point;
                    // A hallway section is targeted at its centre instead of the tapped point, and
                    // the marker is lowered by the section's Y scale.
                    if (hit.transform.name == "hallway_section")
                        tapPos = hit.transform.position;

                    MoveTo(tapPos, DoesNothing());

                    if (dmc != null && showMarker)
                    {
                        am.TriggerEvent("Play_ScreenClick");
                        if (hit.transform.name == "hallway_section")
                        {
                            dmc.ShowMarker(new Vector3(tapPos.x, tapPos.y - hit.transform.localScale.y, tapPos.z), Quaternion.Euler(90, 0, 0));
                        }
                        else
                        {
                            dmc.ShowMarker(tapPos, Quaternion.Euler(90, 0, 0));
                        }
                    }

                    // Posted after every accepted floor tap, even when MoveTo queued or refused
                    // the move.
                    NotificationCenter.DefaultCenter.PostNotification(this, "PlayerMoving");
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

    /// <summary>
    /// Lowers the alpha by 0.01 each frame, so starting from 1 it takes about a hundred frames
    /// before the line is disabled. DrawPath resets the alpha to 1 for the next path.
    /// </summary>
    IEnumerator RemovePath()
    {
        Color startcolor = line.material.color;

        while (line.material.color.a >= 0)
        {
            startcolor.a -= 0.01f;
            line.material.color = startcolor;
            yield return new WaitForEndOfFrame();
		}
		line.enabled = false;
    }

    IEnumerator getPath(Vector3 target)
    {
        NavMeshPath path = new NavMeshPath();
        navigationAgent.CalculatePath(target, path);
        DrawPath(path);
        yield return null;
    }

    public void OnCollisionEnter(UnityEngine.Collision col)
    {
        if (col.gameObject.tag == "Collectable")
        {
            collectables++;
            col.gameObject.SetActive(false);

        }
    }

    /// <summary>
    /// The agent is re-enabled only so that its destination and Stop can be applied; it is then
    /// disabled and destroyed, and input stays off until the level reloads.
    /// </summary>
    public void KillPlayer(string causeOfDeath,Transform killer)
    {
        ClearActionQueue();
        inputController.disable();
        navigationAgent.enabled = true;
        navigationAgent.destination = transform.position;
        navigationAgent.Stop();
        navigationAgent.enabled = false;
        Destroy(navigationAgent);

        if (companion != null)
        {
            lennonAnim.SetTrigger("Die");
        }
        StartCoroutine(startAni(causeOfDeath,killer));
    }

    /// <summary>
    /// Plays the death animation, fades to black if a fader exists, and then reloads the current
    /// level.
    /// </summary>
    IEnumerator startAni(string causeOfDeath, Transform killer)
    {
        yield return StartCoroutine(PlayAni(causeOfDeath, killer));
        if (screenFader != null) //fade to black
        {
            screenFader.enableImage();
            yield return StartCoroutine(screenFader.fadeToBlack(timeToFade));
        }
        Application.LoadLevel(Application.loadedLevel); //reload
    }

    IEnumerator PlayAni(string causeOfDeath, Transform killer)
    {
        am.TriggerEvent("Stop_Music_Game");
        // Only yaw is compared. With player yaw 10 and killer yaw 60 the angle is 50, so back is
        // true and the "Forward" variant of the trigger is used.
        Quaternion pr = Quaternion.Euler(new Vector3(0, transform.rotation.eulerAngles.y, 0));
        Quaternion kr = Quaternion.Euler(new Vector3(0, killer.rotation.eulerAngles.y, 0));
        float rotationDifference = Quaternion.Angle(pr, kr);
        bool back = rotationDifference < 90;

        switch (causeOfDeath)
        {
            case "LazerShot":
                am.TriggerEvent("Play_DeathShoot_KilledByFlyingEnemy");
                string animation = "DeathLaser" + ((back) ? "Forward" : string.Empty);
                anim.SetTrigger(animation);
                yield return new WaitForSeconds(1f);
                break;

            case "LazerHit":
                am.TriggerEvent("Play_DeathShoot_KilledByFlyingEnemy");
                animation = "DeathLaser" + ((back) ? "Forward" : string.Empty);
                anim.SetTrigger(animation);
                yield return new WaitForSeconds(1f);
                break;

            case "CatchHit":
                am.TriggerEvent("Play_DieElectric_WhenKilledBySpiderEnemy");
                animation = "DeathCatch" + ((back) ? "Forward" : string.Empty);
                anim.SetTrigger(animation);
                yield return new WaitForSeconds(1f);
                break;

            // An unknown cause plays no animation and only waits one frame before the fade.
            default:
                yield return new WaitForEndOfFrame();
                break;

        }
    }

    /// <summary>
    /// Pins the local Y position to 0.75 every frame for the given number of seconds; the caller
    /// has to start it as a coroutine.
    /// </summary>
    public IEnumerator LockY(float time)
    {
        float startTime = Time.time;
        while (startTime + time > Time.time)
        {
            gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, 0.75f, gameObject.transform.localPosition.z);
            yield return null;
        }
        yield return null;
    }

    /// <summary>
    /// Hands the path to the agent and draws one line vertex per intermediary point, each raised by
    /// 0.5 so the line floats above the floor.
    /// </summary>
    public void DrawPath(NavMeshPath path)
    {
        List<GameObject> gos = phyLine.CalculateIntermediaryPointsForPath(path);

        navigationAgent.SetPath(path);
        Color lineColor = line.material.color;
        lineColor.a = 1;
        line.material.color = lineColor;
        line.enabled = true;
        line.SetVertexCount(gos.Count);
        //Draws a line to the player.transform with the given points in gos.
        for (int i = 0; i < gos.Count; i++)
        {
            line.SetPosition(i, gos[i].transform.position + Vector3.up / 2);
        }
    }

    /// <summary>
    /// The handler names match the notification names registered in Start.
    /// </summary>
    public void FloorPanningStarted(NotificationCenter.Notification notif)
    {
        floorIsPanning = true;
    }

    public void FloorPanning(NotificationCenter.Notification notif)
    {
        floorIsPanning = true;
    }

    public void FloorPanningStopped(NotificationCenter.Notification notif)
    {
        floorIsPanning = false;
    }
}
