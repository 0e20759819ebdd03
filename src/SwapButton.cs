/*
 * Lets the player toggle colour gates by tapping this box. It subscribes to tap input on start,
 * and wire messages that reach ColorWallTeleport end points fill connectedTo. Each floor rotation
 * rebuilds that list: gotMessage is reset when rotation starts and checked when it stops. A valid
 * tap on the player's floor sends the player to the interaction point with ActiveSwap, which flips
 * every listed gate and then reports the action done.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;


public class SwapButton : WirePart, IFloorCallbacks, Inputs
{
    private PlayerController player;
    private InputController inputController;

    private Transform interactionPoint;

    /// <summary>
    /// Set by any message from a ColorWallTeleport end point and cleared when a rotation starts, so
    /// after the rotation it shows whether any gate was reached.
    /// </summary>
    private bool gotMessage = false;

    public IList<GameObject> connectedTo = new List<GameObject>();

    private float BsearchRange = 0.8f;

    // Use this for initialization
    void Start()
    {
        base.Start();
        interactionPoint = transform.FindChild("InteractionPoint");
        inputController = GameObject.FindGameObjectWithTag("InputController").GetComponent<InputController>();
        // Subscribes this object as an Inputs receiver with the WireBox layer mask, so Tap and the
        // empty handlers below are its callbacks.
        inputController.Subscribe(this, LayerMask.GetMask("WireBox"));
        player = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerController>();
    }

    protected override float getSearchRange()
    {
        return BsearchRange;
    }

    public override void SendMessage(List<GameObject> hasRecieved, GameObject endPoint)
    {
        base.SendMessage(hasRecieved, endPoint);

        // Only ColorWallTeleport end points are recorded, and the Contains check keeps one entry
        // per gate when several wire paths reach it.
        if (endPoint.GetComponent<ColorWallTeleport>() != null)
        {
            gotMessage = true;
            if (!connectedTo.Contains(endPoint))
                connectedTo.Add(endPoint);
        }
    }

    /// <summary>
    /// Being declared new, this hides the WirePart method, so a call through a WirePart reference
    /// runs the base version and skips the list reset.
    /// </summary>
    public new void FloorStopRotating(int floorNumber, bool clockwise)
    {
        // The search in the base call refills the list, so a gate no longer wired drops out.
        connectedTo = new List<GameObject>();
        base.FloorStopRotating(floorNumber, clockwise);

        // A rotation that delivered no message leaves the list empty.
        if (gotMessage == false)
        {
            connectedTo = new List<GameObject>();
        }
    }

    public new void FloorStartRotating(int floorNumber, bool clockwise)
    {
        gotMessage = false;
        base.FloorStartRotating(floorNumber, clockwise);
    }

    public IEnumerator ActiveSwap()
    {
        am.TriggerEvent("Play_Hack_Computer");

        if (connectedTo != null && connectedTo.Count != 0)
        {
            foreach (GameObject connection in connectedTo)
            {
                am.TriggerEvent("Play_ColorTeleport", 0.1f);
                ColorWallTeleport teleporter = connection.GetComponent<ColorWallTeleport>();
                print("pressed");

                // A green gate turns blue, and a gate of any other colour turns green.
                if (teleporter.GetCurrentDoorColorType() == DoorColorType.ColorGreen)
                {
                    teleporter.Activate(DoorColorType.ColorBlue);
                }
                else
                {
                    teleporter.Activate(DoorColorType.ColorGreen);
                }

                NotificationCenter.DefaultCenter.PostNotification(teleporter, "ColorWallTeleporterDidChange");

            }
        }
        
        // ActionDone is called whether or not any gate was toggled.
        player.ActionDone();
        yield return null;
    }

    public void Tap(RaycastHit hit, bool bHit)
    {
        // The tap counts only if the ray hit this object itself and its parent floor number
        // matches the player's.
        if (bHit && hit.transform == transform && hit.transform.gameObject.GetComponentInParent<FloorController>().floorNumber == player.GetFloorNumber())
            player.MoveTo(interactionPoint.position, ActiveSwap(), null, false);
    }

    protected override void InactiveWireColor() { }
    protected override void ActiveWireColor() { }
    /// <summary>
    /// Through the component's implicit bool conversion, any object carrying a ColorWallTeleport is
    /// a valid connection.
    /// </summary>
    protected override bool validConnection(GameObject endPoint) {
        return endPoint.GetComponent<ColorWallTeleport>();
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
