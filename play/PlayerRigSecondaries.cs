// The secondary fires the weapon prefabs hold beside their primary, added to a gun of the rig after Build.
using UnityEngine;

public static partial class PlayerRig
{
    // The cluster bomb: a bomb lobbed from the muzzle that, on a second Secondary press, splits into two smaller bomblets
    // (copies of itself, which don't split again); each bursts on what it strikes, through its exploder.
    public static ClusterBombLauncher AddClusterBombs(GameObject player, string gun)
    {
        var launcher = Camera(player).transform.Find(gun).gameObject.AddComponent<ClusterBombLauncher>();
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
}
