using UnityEngine;

/// <summary>
/// A key-card door: its colour (DoorType, the same numbers as KeyCard.Color) and what opens it.
/// </summary>
public class LockedDoor : MonoBehaviour
{
    public int DoorType;
    public CardRequirement cardRequirement = new CardRequirement();
}
