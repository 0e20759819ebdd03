/*
 * Teleports the player between two wall doors of the same color that sit directly above or below
 * each other on different floors. On Start the door registers with the floor manager, the input
 * controller and the notification center, paints its frame, and searches for a partner. It
 * searches again on every color change, on every ColorWallTeleporterDidChange notification, and
 * whenever a floor stops rotating; it drops the partner while a floor rotates. A valid tap walks
 * the player to this door, then a chain of coroutines turns them, moves them inside, reparents
 * them to the partner's floor and walks them out. The fields activated, connectedTeleport and
 * panning are the shared state that gates both the tap and the jump.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class ColorWallTeleport : MonoBehaviour, IFloorCallbacks, Inputs
{
    private Material currentMaterial;
    /// <summary>
    /// True only after CheckConnection found a same-colored door; Tap refuses to start a teleport
    /// while this is false.
    /// </summary>
    private bool activated = false;
    /// <summary>
    /// Set between FloorStartRotating and FloorStopRotating; TurnToMirror cancels the jump while it
    /// is true.
    /// </summary>
    private bool panning;

    private FloorManager fm;
    private InputController inputController;
    private PlayerController playerController;
    private AudioManager am;
    private GameObject companion;

    /// <summary>
    /// The partner's inside point and interaction point, captured in WalkIntoMirror and read
    /// afterwards by TurnAwayFromMirror and WalkOutOfMirror.
    /// </summary>
    private Vector3 pDes;
    private Vector3 pEnd;

    private Transform interactionPoint;
    private Transform insidePoint;

    private GameObject connectedTeleport;

    /// <summary>
    /// The parent FloorController's transform; the partner door's WalkIntoMirror reparents the
    /// player and companion to this, so it must be set before this door can receive a player.
    /// </summary>
    [HideInInspector]
    public Transform floor;
    public DoorColorType currentDoorColorType;

    // Use this for initialization
    void Start()
    {

        am = GameObject.FindGameObjectWithTag("AudioController").GetComponent<AudioManager>();

        // Sets reference to FloorManager
        fm = GameObject.FindGameObjectWithTag("FloorManager").GetComponent<FloorManager>();
        fm.Subscribe(this);

        // Subscribes as a click
        inputController = GameObject.FindGameObjectWithTag("InputController").GetComponent<InputController>();
        // Tap is also called for hits on other objects in these layers, so Tap itself checks that
        // the hit is this transform.
        inputController.Subscribe(this, LayerMask.GetMask("Module", "WireBox"));

        // Sets playerController to the script on the character.
        playerController = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>();

        // Initialize interaction and inside points.
        interactionPoint = transform.FindChild("InteractionPoint");
        insidePoint = transform.FindChild("InsidePoint");

        companion = GameObject.FindGameObjectWithTag("Companion");

        floor = GetComponentInParent<FloorController>().gameObject.transform;

        // Adds it self as observer
        NotificationCenter.DefaultCenter.AddObserver(this, "ColorWallTeleporterDidChange");

        // Changes the door color
        ChangeDoorColor(currentDoorColorType);
        CheckConnection();
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Only this door searches again here; other doors search again when the
    /// ColorWallTeleporterDidChange notification reaches them.
    /// </summary>
    public void Activate(DoorColorType colorType)
    {
        print("Recieved!");
        currentDoorColorType = colorType;
        ChangeDoorColor(currentDoorColorType);
        CheckConnection();

    }

    public void ChangeDoorColor(DoorColorType type)
    {
        Renderer mesh = transform.FindChild("FrameFront").GetComponent<Renderer>();
        switch (type)
        {
            case DoorColorType.ColorBlue:
                currentMaterial = Resources.Load("Materials/ColorDoor/ColorDoorBlue", typeof(Material)) as Material;
                break;
            case DoorColorType.ColorGreen:
                currentMaterial = Resources.Load("Materials/ColorDoor/ColorDoorGreen", typeof(Material)) as Material;
                break;
            case DoorColorType.ColorOrange:
                currentMaterial = Resources.Load("Materials/ColorDoor/ColorDoorOrange", typeof(Material)) as Material;
                break;
            case DoorColorType.ColorYellow:
                currentMaterial = Resources.Load("Materials/ColorDoor/ColorDoorYellow", typeof(Material)) as Material;
                break;
            case DoorColorType.ColorPurple:
                currentMaterial = Resources.Load("Materials/ColorDoor/ColorDoorPurple", typeof(Material)) as Material;
                break;
            // Any color not listed falls back to the blue material.
            default:
                currentMaterial = Resources.Load("Materials/ColorDoor/ColorDoorBlue", typeof(Material)) as Material;
                break;
        }
        mesh.material = currentMaterial;
    }

    public Material GetCurrentMaterial()
    {
        return currentMaterial;
    }

    public DoorColorType GetCurrentDoorColorType()
    {
        return currentDoorColorType;
    }
    /// <summary>
    /// Checks if there is a same colored teleport door below or above the door.
    /// </summary>
    public void CheckConnection()
    {
        // Cleared first so a search that finds no match leaves the door inactive.
        activated = false;
        connectedTeleport = null;

        Vector3 transformPosition = transform.localPosition;

        List<Ray> rayList = new List<Ray>();

        // For each child of the grandparent, this door's local position is mapped into that
        // child's space, so rays start at the same local spot under every child and go both down
        // and up; with three children that gives six rays.
        for (int i = 0; i < transform.parent.parent.childCount; i++)
        {
            Transform parent = transform.parent.parent.GetChild(i);
            Vector3 rayPosition = parent.TransformPoint(transformPosition);
            Ray ray1 = new Ray(rayPosition, Vector3.down);
            Ray ray2 = new Ray(rayPosition, Vector3.up);
            rayList.Add(ray1);
            rayList.Add(ray2);
            Debug.DrawRay(ray1.origin, ray1.direction * 10, Color.blue, 10);
            Debug.DrawRay(ray2.origin, ray2.direction * 10, Color.blue, 10);
        }

        List<RaycastHit> hitList = new List<RaycastHit>();

        for (int i = 0; i < rayList.Count; i++)
        {
            // RaycastAll returns every WireBox hit within 20 units, not just the nearest, so doors
            // beyond an intervening one are still found.
            hitList.AddRange(Physics.RaycastAll(rayList[i], 20, LayerMask.GetMask("WireBox")));
        }
        // If several doors match, the last matching hit in the list becomes connectedTeleport.
        for (int i = 0; i < hitList.Count; i++)
        {
            if (hitList[i].transform.gameObject.CompareTag("ColorTeleporter"))
            {
                // Rays cast from this door's own position can hit this door, so it is skipped.
                if (hitList[i].transform.gameObject != gameObject)
                {
                    ColorWallTeleport teleporter = hitList[i].transform.gameObject.GetComponent<ColorWallTeleport>();
                    if (teleporter.GetCurrentDoorColorType() == currentDoorColorType)
                    {
                        activated = true;
                        connectedTeleport = hitList[i].transform.gameObject;
                    }
                }
            }
        }     
    }

    public void ColorWallTeleporterDidChange(NotificationCenter.Notification notif)
    {
        CheckConnection();
    }

    public void FloorStartRotating(int floorNumber, bool clockwise)
    {
        // Clearing the partner at rotation start blocks Tap from teleporting while floors are
        // moving.
        activated = false;
        panning = true;
        connectedTeleport = null;
    }

    public void FloorStopRotating(int floorNumber, bool clockwise)
    {
        // The floors have moved relative to each other, so the partner must be found again.
        CheckConnection();
        panning = false;
    }

    //Teleport character to this device.
    public void TeleportToWalk(GameObject teleport)
    {
        // TurnToMirror(teleport) is handed to MoveTo as a coroutine, along with this door and the
        // interaction point.
        playerController.MoveTo(interactionPoint.position, TurnToMirror(teleport), gameObject, false);
        
    }
    public void TeleportToRun(GameObject teleport)
    {
        // Same call as TeleportToWalk.
        playerController.MoveTo(interactionPoint.position, TurnToMirror(teleport), gameObject, false);
    }

    //First make the character face towards the mirror
    IEnumerator TurnToMirror(GameObject teleport)
    {
        float startTime = Time.time;
        float turnTime = 0.5f;
        // Slerps toward the partner's rotation each frame until within 1 degree of it, using
        // Toolbox.TimeClamped over turnTime as the interpolation factor.
        while (Quaternion.Angle(playerController.transform.rotation, teleport.transform.rotation) >= 1)
        {
            playerController.transform.rotation = Quaternion.Slerp(playerController.transform.rotation, teleport.transform.rotation, Toolbox.TimeClamped(startTime, turnTime) / turnTime);
            yield return null;
        }

        // Checked again after the turn because a floor may have started rotating during it;
        // otherwise the action ends here without a teleport.
        if (connectedTeleport && !panning) // Checks to see if connected teleport exists and main body isn't panning
        {
            am.TriggerEvent("Play_TeleportWall");
            yield return StartCoroutine(WalkIntoMirror(teleport));
        }
        else
        {
            playerController.GetComponent<NavMeshAgent>().enabled = true;
            playerController.ActionDone();
        }
        
        yield return null;
    }

    //Second, make the character walk into the mirror
    IEnumerator WalkIntoMirror(GameObject teleport)
    {
        float startTime = 0;
        float moveTime = 0.5f;

        // The partner's points are read once, before the move, and kept in fields for the later
        // coroutines.
        pDes = teleport.transform.FindChild("InsidePoint").transform.position;
        pEnd = teleport.transform.FindChild("InteractionPoint").transform.position;

        while (startTime < moveTime)
        {
            // Lerps from the current position with a factor rising from 0 toward 1 over 0.5
            // seconds, so the player eases toward insidePoint but may stop short of it.
            playerController.transform.position = Vector3.Lerp(playerController.transform.position, insidePoint.position, startTime / moveTime);
            startTime += Time.deltaTime;
            yield return null;
        }
        yield return null;
        // The agent is turned off before the reparent and the position jump, and stays off until
        // WalkOutOfMirror ends.
        playerController.GetComponent<NavMeshAgent>().enabled = false;
        // Reparenting happens first, so UpdateFloorNumber runs with the player already under the
        // partner's floor.
        playerController.transform.SetParent(teleport.GetComponent<ColorWallTeleport>().floor);
        playerController.UpdateFloorNumber();
        playerController.transform.position = new Vector3(pDes.x, pDes.y, pDes.z);
        if (companion != null)
        {
            companion.GetComponent<NavMeshAgent>().enabled = false;
            // The companion keeps this door's x and z but takes the partner's inside height.
            companion.transform.position = new Vector3(transform.position.x, pDes.y, transform.position.z);
            companion.transform.SetParent(teleport.GetComponent<ColorWallTeleport>().floor);
            companion.GetComponent<NavMeshAgent>().enabled = true;
        }
        // Started rather than yielded, so WalkIntoMirror ends here while the rest runs on its own.
        StartCoroutine(TurnAwayFromMirror());
    }

    public IEnumerator TurnAwayFromMirror()
    {
        float startTime = Time.time;
        float turnTime = 0.3f;

        // The identity local rotation faces the player along the new parent floor's axes.
        Quaternion rotation = Quaternion.Euler(0, 0, 0);
        while (Quaternion.Angle(playerController.transform.localRotation, rotation) >= 1)
        {
            playerController.transform.localRotation = Quaternion.Slerp(playerController.transform.localRotation, rotation, Toolbox.TimeClamped(startTime, turnTime) / turnTime);
            yield return null;
        }
        yield return StartCoroutine(WalkOutOfMirror());

        // The walk-out Lerp aims 0.7 above pEnd and may stop short of it, so the final position is
        // snapped to pEnd afterwards.
        playerController.transform.position = pEnd;
    }

    public IEnumerator WalkOutOfMirror()
    {
        float startTime = 0;
        float moveTime = 0.2f;
        while (startTime < moveTime)
        {
            // Eases toward a point 0.7 units above pEnd over 0.2 seconds.
            playerController.transform.position = Vector3.Lerp(playerController.transform.position, new Vector3(pEnd.x, pEnd.y + .7f, pEnd.z), startTime / moveTime);
            startTime += Time.deltaTime;
            yield return null;
        }
        yield return null;
        playerController.GetComponent<NavMeshAgent>().enabled = true;
        playerController.ActionDone();
    }

    public void Tap(RaycastHit hit, bool bHit)
    {
        // A teleport needs a hit on this exact transform, this door on the player's current floor,
        // and an active partner.
        if (bHit && hit.transform == transform && hit.transform.gameObject && hit.transform.gameObject.GetComponentInParent<FloorController>().floorNumber == playerController.GetFloorNumber() && activated)
        {
            TeleportToWalk(connectedTeleport);
        }
        else
        {
            
        }
    }

    /// <summary>
    /// The remaining Inputs callbacks do nothing for this door.
    /// </summary>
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
