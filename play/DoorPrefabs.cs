// The carried things of the player prefab (the barrel in hand) and the level's barrels, keycards, laser grids and
// teleporter parts as their prefabs hold them, built by the host from the real classes.
using UnityEngine;

public static partial class PlayerRig
{
    // The thrown-barrel weapon: its view with the hands' animator and the three held models (each with its health), and
    // the world barrel it throws. The prefab holds it from the start, so Awake's lookup of it is made here too.
    public static BarrelThrow AddBarrelThrow(GameObject player)
    {
        var go = Child(Camera(player), "BarrelThrow", Vector3.zero);
        go.SetActive(false);
        go.AddComponent<AudioSource>();
        go.AddComponent<vp_FPWeapon>();
        var shooter = go.AddComponent<vp_FPWeaponShooter>();
        shooter.ProjectileFiringRate = 1f;
        var hands = Child(go, "Hands", Vector3.zero);
        hands.AddComponent<Animator>();
        var held = hands.AddComponent<BarrelRef>();
        held.Barrel = Child(hands, "Barrel", Vector3.zero);
        held.FuseBarrel = Child(hands, "FuseBarrel", Vector3.zero);
        held.ToxicBarrel = Child(hands, "ToxicBarrel", Vector3.zero);
        foreach (var m in new[] { held.Barrel, held.FuseBarrel, held.ToxicBarrel }) { m.SetActive(false); m.AddComponent<HealthHandler>().health = 20f; }
        var thrower = go.AddComponent<BarrelThrow>();
        thrower.BarrelPrefab = DoorPrefabs.Barrel(Vector3.zero, true).gameObject;
        Listed(player, shooter, "", 1);
        StrafeMan_Controller.barrelThrow = thrower;
        return thrower;
    }
}

public static class DoorPrefabs
{
    // The red barrel the player can grab: PropPrefabs' barrel with its model and the grab; in the scene or as a prefab.
    public static BarrelNewGrab Barrel(Vector3 position, bool prefab = false)
    {
        var go = PropPrefabs.Barrel(position, prefab ? LevelRooms.NewPrefab("[barrel]").transform : null).gameObject;
        go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
        return go.AddComponent<BarrelNewGrab>();
    }
}
