/*
 * Types each goatText string into textBox at one character every 0.05 seconds, waits 1.5 seconds,
 * then moves to the next string. SkipToNextText also cuts a running animation short, and after the
 * last string it loads LevelPicker.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Typewritter : MonoBehaviour {
	public Text textBox;
	int currentlyDisplayingText = 0;

	string[] goatText = new string[2]{"\"My dearest Vega.. If you get this message.. it means I’ve been put in Cryo-Confinement.. and our Hybrid Rebellion has failed.. My fatherly advice to you - find a safe zone.. And don’t try to free me on your own!\"", "\"You can’t tell me what to do anymore, dad..\""};
	// Use this for initialization
	void Awake () {
		StartCoroutine (AnimateText ());
	}
	public void SkipToNextText(){
		// Stopping first keeps two typing coroutines from writing at once when this is called
		// mid-animation.
		StopAllCoroutines();
		currentlyDisplayingText++;
		if (currentlyDisplayingText > goatText.Length - 1) {
			Debug.Log ("load level");
			Application.LoadLevel("LevelPicker");
			return;
		}
		StartCoroutine (AnimateText());
	}
	IEnumerator AnimateText() {
		// The loop runs to Length inclusive so the last Substring shows the whole string; i = 0
		// shows empty text.
		for (int i=0; i < (goatText[currentlyDisplayingText].Length+1); i++) {
			textBox.text = goatText [currentlyDisplayingText].Substring (0, i);
			yield return new WaitForSeconds (0.05f);
		}
		yield return new WaitForSeconds (1.5f);
		SkipToNextText ();

	}


}
