/*
 * Each frame while showTimer is set, writes seconds since startup, to two decimals, into this
 * object's Text.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUTimer : MonoBehaviour {

    Text timer;
    public bool showTimer = true;

    void Start() {
        this.timer = GetComponent<Text>();
	}
	
	// Update is called once per frame
	void Update () {
        if(showTimer)
            timer.text = "Time: " + Time.time.ToString("F2");
	}
}
