/// <summary>
/// A subtitle: the text to show and for how many seconds.
/// </summary>
[System.Serializable]
public struct TutorialMessage {
	public string message;
	public float duration;
}
