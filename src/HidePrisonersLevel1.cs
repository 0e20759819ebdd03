using UnityEngine;
using UnityEngine.UI;

public class HidePrisonersLevel1 : MonoBehaviour {
    GameObject prisonerPickUp;
	// Use this for initialization
	void Awake () {
        //Get the GameObject that we need
        prisonerPickUp = GameObject.FindGameObjectWithTag("PrisonerPickUpGUI");

        //Get all of the images attached to it
        Image[] gimgs = prisonerPickUp.GetComponentsInChildren<Image>();

        //Disable just them
        foreach (Image i in gimgs)
        {
            // Only the Image components are turned off. Their GameObjects, including children,
            // stay active.
            i.enabled = false;
        }
	}
	
	void Start () {
	}

    void Update()
    {
    }
}
