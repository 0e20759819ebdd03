using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// On the FadeImg object: shows its image and fades it to black.
/// </summary>
public class ScreenFader : MonoBehaviour {

	private Image image;

	void Awake() {
		image = GetComponent<Image>();
	}

	public void enableImage() {
		image.enabled = true;
	}

	public IEnumerator fadeToBlack(float time) {
		Color from = image.color;
		float startTime = Time.time;
		while (Time.time - startTime < time) {
			image.color = Color.Lerp(from, Color.black, (Time.time - startTime) / time);
			yield return null;
		}
		image.color = Color.black;
	}
}
