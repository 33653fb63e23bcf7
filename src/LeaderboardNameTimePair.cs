using System;

/// <summary>
/// One row of a local speed-zone board: who ran it and in how many seconds.
/// </summary>
[Serializable]
public class LeaderboardNameTimePair {
	public string Name;
	public float Time;
}
