/// <summary>
/// Something a computer switches when it is hacked.
/// </summary>
public interface Activateable {
	void Activate();
}
