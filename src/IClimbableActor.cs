/// <summary>
/// Declares a climbing-state flag and a ladder climb between start and end climb points.
/// </summary>
public interface IClimbableActor
{
	bool IsClimbing { get; }

	void ClimbLadder(ClimbPoint start, ClimbPoint end);
}
