// The secondary fires the weapon prefabs hold beside their primary, added to a gun of the rig after Build.
using UnityEngine;

public static partial class PlayerRig
{
    // The cluster bomb: a bomb lobbed from the muzzle that, on a second Secondary press, splits into two smaller bomblets
    // (copies of itself, which don't split again); each bursts on what it strikes, through its exploder.
    public static ClusterBombLauncher AddClusterBombs(GameObject player, string gun)
    {
        var launcher = Held(Camera(player).transform, gun).gameObject.AddComponent<ClusterBombLauncher>();
        var bomb = Placeholder("ClusterBomb", 0);
        bomb.AddComponent<SphereCollider>().radius = 0.15f;
        var rb = bomb.AddComponent<Rigidbody>();
        var ex = bomb.AddComponent<Exploder>();
        ex.LayersToNotCollideWith = new int[0];
        ex.ExplosionMaxDamageRadius = ex.ExplosionMaxForceRadius = 3f;
        ex.MaxDamage = 40f; ex.MinDamage = 10f; ex.MaxForce = 500f;
        ex.DamageID = "Cluster Bomb";
        var c = bomb.AddComponent<ClusterBomb>();
        c.MyRB = rb; c.MyExploder = ex; c.MyCenter = bomb.transform;
        c.force = 20f; c.AmountInside = 2; c.reduction = 2; c.ProjectileSpread = 5f; c.UpAngleModifier = 0f;
        c.SmokeEffect = Placeholder("ClusterSmoke", 0);
        c.ExplosionDecal = Placeholder("ExplosionDecal", 0);
        launcher.ProjectilePrefab = bomb;
        launcher.ProjectileFiringRate = 0.5f;
        Fill(launcher);
        return launcher;
    }

    // The black-hole gun: a probe flown from the muzzle that sticks where it strikes; a right click opens the black hole
    // there, which pulls what is in reach and, opened on a wall, crushes the enemies inside it when it closes.
    public static BlackHoleLauncher AddBlackHoles(GameObject player, string gun)
    {
        var launcher = Held(Camera(player).transform, gun).gameObject.AddComponent<BlackHoleLauncher>();
        var hole = Placeholder("BlackHole", 0);
        var sphere = hole.AddComponent<SphereCollider>();
        sphere.radius = 4f; sphere.isTrigger = true;
        var bh = hole.AddComponent<BlackHole>();
        bh.LifeTime = 1f; bh.MaxPullPlayer = 5f; bh.MaxPullEnemy = 5f; bh.MaxPullGeneric = 10f;
        Fill(bh);
        var probe = Placeholder("BlackHoleProbe", 0);
        probe.AddComponent<SphereCollider>().radius = 0.1f;
        probe.AddComponent<Rigidbody>().useGravity = false;
        probe.AddComponent<HealthHandler>().health = 10f;
        var p = probe.AddComponent<BlackHoleProbe>();
        p.Speed = 30f; p.InsideGO = hole;
        p.On = Child(probe, "On", Vector3.zero);
        p.Off = Child(probe, "Off", Vector3.zero);
        Fill(p);
        launcher.ProjectilePrefab = probe;
        launcher.ProjectileFiringRate = 0.5f;
        Fill(launcher);
        return launcher;
    }
}
