using UnityEngine;

/// <summary>
/// Manages a bunch of networked players; spawning them and managing their state.
/// </summary>
public class NetworkedPlayerManager
{
    /// <summary>
    /// Holds the single shared manager instance.
    /// </summary>
    protected static NetworkedPlayerManager instance;
}
