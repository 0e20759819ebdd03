using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A piece of the wire network. A part searches along the wire it touches (WireBox pieces whose
/// colliders come within its search range), passing through Box pieces, and sends a message to each
/// end its validConnection accepts. Turning floors break the links, and they are searched again
/// once the floors stop.
/// </summary>
public abstract class WirePart : MonoBehaviour, IFloorCallbacks
{
    protected AudioManager am;
    protected string shieldMatName;
    public int floorNum;

    // The wire pieces and ends found by the last search
    private List<GameObject> wire = new List<GameObject>();

    protected virtual void Awake()
    {
        am = GameObject.FindGameObjectWithTag("AudioController").GetComponent<AudioManager>();
    }

    protected void Start()
    {
        floorNum = GetComponentInParent<FloorController>().floorNumber;
        GameObject.FindGameObjectWithTag("FloorManager").GetComponent<FloorManager>().Subscribe(this);
        StartCoroutine(FirstSearch());
    }

    IEnumerator FirstSearch()
    {
        // One frame later, so every part has run its Start and made its lists.
        yield return null;
        Search();
    }

    protected virtual float getSearchRange()
    {
        return 0.1f;
    }

    protected abstract void InactiveWireColor();
    protected abstract void ActiveWireColor();
    protected abstract bool validConnection(GameObject endPoint);

    /// <summary>
    /// Passes the message on to the end's own part unless that end has received it already, so
    /// both sides learn of the link.
    /// </summary>
    public virtual void SendMessage(List<GameObject> hasRecieved, GameObject endPoint)
    {
        if (!hasRecieved.Contains(gameObject))
        {
            hasRecieved.Add(gameObject);
        }
        if (!hasRecieved.Contains(endPoint))
        {
            hasRecieved.Add(endPoint);
            // A colour door is an end without a part of its own, so nothing is passed on to it.
            WirePart part = endPoint.GetComponent<WirePart>();
            if (part != null)
            {
                part.SendMessage(hasRecieved, gameObject);
            }
        }
        ActiveWireColor();
    }

    public void Purge()
    {
        wire = new List<GameObject>();
        InactiveWireColor();
    }

    private void Search()
    {
        Purge();
        List<WirePart> toVisit = new List<WirePart>();
        toVisit.Add(this);
        wire.Add(gameObject);
        for (int i = 0; i < toVisit.Count; i++)
        {
            foreach (GameObject next in toVisit[i].Touching())
            {
                if (wire.Contains(next))
                {
                    continue;
                }
                wire.Add(next);
                if (next.GetComponent<Box>() != null)
                {
                    toVisit.Add(next.GetComponent<Box>());
                }
                else if (validConnection(next))
                {
                    SendMessage(new List<GameObject>(), next);
                }
            }
        }
    }

    // The objects on the WireBox layer whose colliders come within this part's search range
    private List<GameObject> Touching()
    {
        List<GameObject> found = new List<GameObject>();
        float range = getSearchRange();
        foreach (BoxCollider box in GetComponents<BoxCollider>())
        {
            Vector3 halfSize = Vector3.Scale(box.size, transform.lossyScale) / 2 + new Vector3(range, range, range);
            foreach (Collider other in Physics.OverlapBox(transform.TransformPoint(box.center), halfSize, transform.rotation, LayerMask.GetMask("WireBox")))
            {
                if (other.gameObject != gameObject && !found.Contains(other.gameObject))
                {
                    found.Add(other.gameObject);
                }
            }
        }
        return found;
    }

    public void FloorStartRotating(int floorNumber, bool clockwise)
    {
        Teleport teleport = this as Teleport;
        if (teleport != null)
        {
            teleport.PurgeT();
        }
        else
        {
            Purge();
        }
    }

    public void FloorStopRotating(int floorNumber, bool clockwise)
    {
        Search();
    }
}
