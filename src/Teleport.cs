/*
 * Runs a colour-coded teleport pad that links with wired pads of the same colour. Start sets the
 * colour from the mesh material, picks the matching particle system and seeds connectedTo with the
 * pad itself. Wire messages then add matching pads. A snapshot is taken when a floor starts
 * rotating, and 0.11 s after it stops the snapshot and the current list are compared to play
 * deactivate and activate sounds. The animator bool and the looping particles follow whether any
 * other pad is linked.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;

public class Teleport : WirePart, IFloorCallbacks
{
    Color defaultPadColor;

    public Color connectedColor;
    public Color discountedColor;

    public Transform floor;

    public Vector3 destination;

    public Vector3 exit;

    public bool gotMessage;

    private Renderer mirrorRenderer;

    Animator anims;

    Material meshMaterial;

    /// <summary>
    /// Holds "blue" or "orange". It names the Animator bool that gets toggled, and only pads with
    /// the same value are linked.
    /// </summary>
    public string teleCol;

    ParticleSystem loopingPart;

    /// <summary>
    /// Starts with this pad itself, so a count above one means at least one matching pad is linked.
    /// </summary>
    public IList<GameObject> connectedTo;

    public IList<GameObject> oldConnections;

    private float BsearchRange = 0.5f;

    protected override float getSearchRange()
    {
        return BsearchRange;
    }

    void Awake()
    {
        base.Awake();
        if (transform.FindChild("ColorShield") == null)
        {
            shieldMatName = "White";
        }
        else {
            // The shield colour is the material name up to its first underscore, so "Red_Shield"
            // gives "Red".
            shieldMatName = transform.FindChild("ColorShield").GetComponent<Renderer>().material.name.Split('_')[0];
        }
    }

    void Start()
    {

        base.Start();
        meshMaterial = transform.FindChild("MeshParent").GetComponentInChildren<Renderer>().material;

        // Any mesh material whose name lacks "Blue" is treated as orange.
        if (meshMaterial.name.Contains("Blue"))
        {
            teleCol = "blue";
            loopingPart = transform.FindChild("MeshParent").FindChild("ParticleBlue").GetComponent<ParticleSystem>();
        }
        else
        {
            teleCol = "orange";
            loopingPart = transform.FindChild("MeshParent").FindChild("ParticleOrange").GetComponent<ParticleSystem>();
        }


        mirrorRenderer = transform.FindChild("Mirror").GetComponent<Renderer>();
        mirrorRenderer.material.color = discountedColor;

        connectedTo = new List<GameObject>();
        connectedTo.Add(this.gameObject);
        floor = GetComponentInParent<FloorController>().gameObject.transform;

        anims = transform.FindChild("Sprites").GetComponentInChildren<Animator>();
        StartCoroutine(teleportersUp());

    }

    IEnumerator teleportersUp()
    {
        // Waits 0.11 s so that connections added after Start are included before the pad's look is
        // set.
        yield return new WaitForSeconds(0.11f);
        if (connectedTo.Count > 1)
        {
            anims.SetBool(teleCol, true);
            loopingPart.Play();
        }
        else
        {
            anims.SetBool(teleCol, false);
            loopingPart.Stop();
        }
    }

    public new void FloorStartRotating(int floorNumber, bool clockwise)
    {
        // Copies the list, so later additions to connectedTo leave the snapshot unchanged.
        oldConnections = new List<GameObject>(connectedTo);
        base.FloorStartRotating(floorNumber, clockwise);
    }

    public void PurgeT()
    {
        Purge();
        changeToDefaultPadColor();
        // Resets connectedTo to hold only this pad, the same starting state as Start.
        connectedTo = new List<GameObject>();
        connectedTo.Add(this.gameObject);
    }

    public override void SendMessage(List<GameObject> hasRecieved, GameObject endPoint)
    {
        base.SendMessage(hasRecieved, endPoint);
        // Accepts only Teleport end points that are not yet listed and have the same teleCol.
        if (endPoint.GetComponent<Teleport>() != null && !connectedTo.Contains(endPoint) && teleCol == endPoint.GetComponent<Teleport>().teleCol)
        {
            connectedTo.Add(endPoint);
            changePadColor(connectedColor);
        }
    }

    public new void FloorStopRotating(int floorNumber, bool clockwise)
    {
        base.FloorStopRotating(floorNumber, clockwise);
        StartCoroutine(DelayandCheck());
    }

    void onDeactivate()
    {
        am.TriggerEvent("Play_DeactivateTeleport", 0.1f);
    }

    void onActivate()
    {
        am.TriggerEvent("Play_Activate_Teleport", 0.1f);
    }

    /// <summary>
    /// Example: old {self, A} and new {self, B} play one deactivate and one activate sound, and a
    /// count of 2 keeps the pad animated.
    /// </summary>
    IEnumerator DelayandCheck()
    {
        yield return new WaitForSeconds(0.11f);
        foreach (GameObject oldConnection in oldConnections)
        {
            if (!connectedTo.Contains(oldConnection))
            {
                onDeactivate();
            }
        }

        foreach (GameObject newConnection in connectedTo)
        {
            if (!oldConnections.Contains(newConnection))
            {
                onActivate();
            }
        }

        if (connectedTo.Count > 1)
        {
            anims.SetBool(teleCol, true);
            loopingPart.Play();
        }
        else
        {
            anims.SetBool(teleCol, false);
            loopingPart.Stop();
        }
    }

    void changePadColor(Color newColor)
    {
        // Writes "_Color", the same property that Start set through material.color.
        mirrorRenderer.material.SetColor("_Color", newColor);
    }

    public void changeToDefaultPadColor()
    {
        mirrorRenderer.material.SetColor("_Color", discountedColor);
    }

    protected override void InactiveWireColor() { }
    protected override void ActiveWireColor() { }
    protected override bool validConnection(GameObject endPoint)
    {
        return endPoint.GetComponent<Teleport>();
    }
}
