using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The subtitle display on the tutorial canvas: writes each message into its Text, one after
/// another, and clears the Text once the last one's time is up.
/// </summary>
public class TutorialManager : MonoBehaviour {

	private Text subtitle;
	private Queue<TutorialMessage> messages = new Queue<TutorialMessage>();
	private bool writing = false;

	void Awake() {
		subtitle = GetComponentInChildren<Text>();
	}

	public void UserPressedSomthing(TutorialMessage message) {
		messages.Enqueue(message);
		if (!writing) {
			StartCoroutine(WriteMessages());
		}
	}

	public void UserPressedSomthing(TutorialMessage[] list) {
		foreach (TutorialMessage message in list) {
			messages.Enqueue(message);
		}
		if (!writing) {
			StartCoroutine(WriteMessages());
		}
	}

	IEnumerator WriteMessages() {
		writing = true;
		while (messages.Count > 0) {
			TutorialMessage message = messages.Dequeue();
			subtitle.text = message.message;
			yield return new WaitForSeconds(message.duration);
		}
		subtitle.text = "";
		writing = false;
	}
}
