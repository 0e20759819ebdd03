using UnityEngine;
using ParticlePlayground;

/// <summary>
/// Holds the settings of one painting brush. This class only stores them and checks no ranges, so
/// callers must keep the values sensible.
/// </summary>
public class PlaygroundBrushPresetC : MonoBehaviour
{

	// Name of this preset
	public string presetName = "Brush";

	// Reference of the brush texture
	public Texture2D texture;

	// Contains needed information about how the brush works
	public BRUSHDETAILC detail;

	// The scale of the brush (half of the brush size)
	public float scale = 1;

	// Can the brush exceed its maximum brush stops limit, meaning can it paint for infinity?
	public bool exceedMaxStopsPaint = false;

	// How far is the max distance of the camera to the detection volume. Higher value gives more accurate color and UV information
	public float distance = 10000;

	// The minimum distance the mouse cursor must be away since last stop before it's allowed to set another one
	public float spacing = 0.1f;

}
