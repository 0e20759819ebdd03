using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the entry at path of the loaded language in the Text on this object.
/// </summary>
public class LocalizedText : MonoBehaviour {

	public string path;

	public void LocalizeText() {
		GetComponent<Text>().text = LanguageManager.Instance.Get(path);
	}
}
