/// <summary>
/// The five door colours, whose int values run from 0 to 4.
/// </summary>
public enum DoorColorType {
	ColorBlue,
	ColorGreen,
	ColorOrange,
	ColorYellow,
	ColorPurple
}
