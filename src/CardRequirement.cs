/// <summary>
/// What a LockedDoor asks for: nothing, or the key card of the given name.
/// </summary>
[System.Serializable]
public class CardRequirement
{
    public enum CardRequirementType
    {
        None,
        KeyRequired
    }

    public CardRequirementType requirementType;
    public string requiredKeyCardName = string.Empty;
}
