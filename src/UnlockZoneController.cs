/*
 * A zone that reacts to one tap at a time: the first tap turns the gesture off and posts
 * "YellowZoneTapped". The two confirmation-screen notifications lock the zone or re-arm it.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using TouchScript.Gestures;

public class UnlockZoneController : MonoBehaviour
{
    private TapGesture tapGesture;
    /// <summary>
    /// This is true from the first handled tap until DisabledConfirmationScreen clears it.
    /// </summary>
    private bool zoneTapped;

    // Use this for initialization
    void Start()
    {
        tapGesture = GetComponent<TapGesture>();
        if (tapGesture != null)
        {
            tapGesture.Tapped += HandleTapped;
        }
        NotificationCenter.DefaultCenter.AddObserver(this, "DisabledConfirmationScreen");
        NotificationCenter.DefaultCenter.AddObserver(this, "EnabledConfirmationScreen");
    }

    void HandleTapped(object sender, EventArgs e)
    {
        // This check makes sure a repeated Tapped event cannot post the notification twice.
        if (!zoneTapped)
        {
            zoneTapped = true;
            tapGesture.enabled = false;
            NotificationCenter.DefaultCenter.PostNotification(this, "YellowZoneTapped");
        }
    }

    private void EnabledConfirmationScreen(NotificationCenter.Notification notif)
    {
        tapGesture.enabled = false;
        zoneTapped = true;
    }

    /// <summary>
    /// This re-arms the zone, so the next tap posts again.
    /// </summary>
    private void DisabledConfirmationScreen(NotificationCenter.Notification notif)
    {
        tapGesture.enabled = true;
        zoneTapped = false;
    }
}
