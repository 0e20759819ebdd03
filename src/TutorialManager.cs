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

	// ClickEvent hands over its messages in reverse order, so they are taken from the end.
	public void UserPressedSomthing(TutorialMessage[] list) {
		for (int i = list.Length - 1; i >= 0; i--) {
			messages.Enqueue(list[i]);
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
