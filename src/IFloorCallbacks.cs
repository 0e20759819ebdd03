/// <summary>
/// Told by the FloorManager when a floor starts and stops turning.
/// </summary>
public interface IFloorCallbacks {
	void FloorStartRotating(int floorNumber, bool clockwise);
	void FloorStopRotating(int floorNumber, bool clockwise);
}
