using UnityEngine;

/// <summary>
/// Marks a rideable object's root: the player surfs on whatever carries it (StrafeMan_Controller.RideHarvester).
/// </summary>
public class SurfTest : MonoBehaviour
{
}
