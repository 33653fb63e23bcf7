// The hub's shortcut teleporter pad as its prefab holds it, built by the host from the real classes.
using UnityEngine;

public static class DoorPrefabs2
{
    // A shortcut pad in the hub: its root's box (kept through the unload), the pad's trigger with the ShortCutTeleporter to
    // the given level, full warm-up, its light and sounds, and the hub teleporter whose actions place the player after.
    public static ShortCutTeleporter ShortcutPad(Vector3 position, int level)
    {
        var root = new GameObject("ShortcutTeleporter" + level);
        root.SetActive(false);
        root.transform.position = position;
        var keep = root.AddComponent<BoxCollider>();
        keep.isTrigger = true; keep.size = new Vector3(4f, 4f, 4f);
        var pad = new GameObject("Pad");
        pad.transform.SetParent(root.transform, false);
        var box = pad.AddComponent<BoxCollider>();
        box.isTrigger = true; box.size = new Vector3(2f, 2f, 2f);
        var tele = pad.AddComponent<ShortCutTeleporter>();
        tele.levelToTeleportTo = level;
        tele.WarmUpCompletely = true;
        tele.teleporterStartup = tele.teleporterFinish = EnemyPrefabs.Silence;
        tele.padLight = pad.AddComponent<Light>();
        tele.lightSpeed = 0.01f;
        tele.standardTeleporter = new GameObject("StandardTeleporter").AddComponent<teleportActions>();
        tele.standardTeleporter.transform.SetParent(root.transform, false);
        root.SetActive(true);
        return tele;
    }
}
