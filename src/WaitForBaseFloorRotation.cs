/*
 * The first time the player enters this trigger, holds them in place until a base-floor pan stops.
 * The player's agent is disabled while a coroutine polls WaitForInput each frame. When
 * BaseFloorPanStopped clears the flag, movement and the marker return and every vertical tutorial
 * marker is hidden.
 */
using UnityEngine;
using System.Collections;

public class WaitForBaseFloorRotation : MonoBehaviour
{
    private PlayerController player;
    private NavMeshAgent playerAgent;
    private bool WaitForInput = true;
    private bool once = true;
    private GameObject[] tmv;

    void Start() {
        // Observers are registered by notification name, and BaseFloorPanStopped is the one that
        // ends the wait.
        NotificationCenter.DefaultCenter.AddObserver(this, "BaseFloorPanStarted");
        NotificationCenter.DefaultCenter.AddObserver(this, "BaseFloorPanStopped");
        
        GameObject playerGo = GameObject.FindGameObjectWithTag("Player");
        if (playerGo != null) {
            player = playerGo.GetComponent<PlayerController>();
            playerAgent = playerGo.GetComponent<NavMeshAgent>();
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player" && once)
        {
            player.showMarker = false;
            // Resetting the flag keeps a pan that stopped before this entry from ending the wait
            // at once.
            WaitForInput = true;
            StartCoroutine(WaitForPlayerInput());
        }

    }
    
    IEnumerator WaitForPlayerInput()
    {
        playerAgent.destination = player.transform.position;
        playerAgent.enabled = false;
        // Clears any running action so the player starts the wait idle.
        player.actionInProgress = false;
        while (WaitForInput)
        {
            yield return null;
        }
        playerAgent.enabled = true;
        tmv = GameObject.FindGameObjectsWithTag("TutorialMarkerVertical");
        if (tmv != null) {
            for (int i=0; i < tmv.Length; i++) {
                tmv[i].SetActive(false);
            }
        }
        player.showMarker = true;
        // After this the trigger no longer starts a wait.
        once = false;
        yield return null;
    }
    
    public void BaseFloorPanStarted(NotificationCenter.Notification notif)
    {
    }
    public void BaseFloorPanStopped(NotificationCenter.Notification notif)
    {
        WaitForInput = false;
    }
}
