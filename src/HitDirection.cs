/// <summary>
/// Classifies a hit as forward or backward, with Unknown as the zero default.
/// </summary>
public enum HitDirection
{
	Unknown,
	Forward,
	Backward
}
