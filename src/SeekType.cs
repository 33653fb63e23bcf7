/// <summary>
/// How fast an enemy seeks; the value indexes its SeekSpeeds and SeekAnimatorTriggerNames.
/// </summary>
public enum SeekType
{
	WALK,
	RUN,
	MAX
}
