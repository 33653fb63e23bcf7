using UnityEngine;

/// <summary>
/// Represents a network player in game.
/// </summary>
public class NetworkedPlayer
{
}
