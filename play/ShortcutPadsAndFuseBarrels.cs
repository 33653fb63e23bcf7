// The hub's shortcut teleporter pad as its prefab holds it, built by the host from the real classes.
using UnityEngine;

public static class ShortcutPadsAndFuseBarrels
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

    // A fuse barrel's fusion core on a barrel model (health is the fuse, in seconds): its light, hum and destabilization
    // sounds and the gauge's texture animation; the model in the player's hands reads its fuse from what the pickup left.
    public static FuseController Fuse(GameObject barrel, bool held)
    {
        var fuse = barrel.AddComponent<FuseController>();
        fuse.strafemanBarrelHold = held;
        fuse.electricity = new MeshRenderer[0];
        fuse.BarrelLight = barrel.AddComponent<Light>();
        fuse.Destabilization = barrel.AddComponent<AudioSource>();
        fuse.Destabilization.clip = EnemyPrefabs.Silence;
        var gauge = new GameObject("Gauge");
        gauge.transform.SetParent(barrel.transform, false);
        gauge.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
        gauge.AddComponent<textureAnimator>().manualPlay = true;
        return fuse;
    }

    // A grabbable fuse barrel in the level with the given fuse, and the fuse barrel prefab the carried one is swapped for.
    public static BarrelNewGrab FuseBarrel(Vector3 position, float fuseSeconds, BarrelThrow thrower)
    {
        var grab = DoorPrefabs.Barrel(position);
        grab.MyType = BarrelRef.BarrelType.FuseBarrel;
        grab.GetComponent<HealthHandler>().health = fuseSeconds;
        Fuse(grab.gameObject, false).StartHealth = fuseSeconds;
        var prefab = DoorPrefabs.Barrel(Vector3.zero, true);
        Fuse(prefab.gameObject, false).StartHealth = fuseSeconds;
        thrower.FusePrefab = prefab.gameObject;
        Fuse(thrower.GetComponentInChildren<BarrelRef>(true).FuseBarrel, true);
        return grab;
    }
}
