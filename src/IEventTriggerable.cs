/// <summary>
/// Declares a single Trigger method that receives an integer index.
/// </summary>
public interface IEventTriggerable
{
	void Trigger(int index);
}
