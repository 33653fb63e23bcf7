/// <summary>
/// Declares controls to turn a light off, turn it on, make it flicker, or break it.
/// </summary>
public interface IBreakableLight
{
	void SetOff();

	void SetOn();

	void SetFlicker();

	void Break();
}
