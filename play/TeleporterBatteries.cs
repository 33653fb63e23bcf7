// The shortcut teleporters' batteries (each teleporter's fourth part): the part the player carries in hand to the hub's
// fourth socket, which takes it only as a grabbed TeleporterPartGrab of that teleporter (its PartID). The wooden crate's
// forced battery (its loot 9, which a zone's second level forces in the short game) is this part, as a prefab; the store's
// booster batteries stay store items, which a vendor's hook holds by their InventoryItem.
using UnityEngine;

public static class TeleporterBatteries
{
    // The battery of teleporter id (0 Icarus, 1 canyon, 2 cave) as a prefab: inactive under the prefab holder until placed.
    public static GameObject Part(int id)
    {
        var part = DoorPrefabs.TeleporterPart(Vector3.zero, id);
        part.name = "BoosterBattery" + (4 + 4 * id);
        part.transform.SetParent(LevelRooms.NewPrefab("[battery" + id + "]").transform, false);
        return part.gameObject;
    }
}
