using UnityEngine;

/// <summary>
/// A key card lying in a room; Color matches the LockedDoor.DoorType it opens.
/// </summary>
public class KeyCard : MonoBehaviour
{
    public int Color;
}
