// The railgun's charged orb and the plasma misfire (ReliableBullet projectiles held at the muzzle), added to the rig after Build.
using UnityEngine;

public static partial class PlayerRig
{
    // The railgun's charged orb (after AddRailgun): Secondary held grows a glowing orb in front of the muzzle (brighter,
    // then tinted, its damage rising); let go, it flies and bursts where it strikes, by its size; let go too soon, it fizzles.
    public static Railgunsecondary AddChargedOrb(GameObject player)
    {
        var orb = Placeholder("RailgunSecondary", 0);
        orb.AddComponent<AudioSource>();
        orb.AddComponent<Light>().intensity = 1f;
        orb.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Particles/Additive"));
        orb.AddComponent<HealthHandler>();
        Blast(orb, 1f, 1f, 1f, "RailgunOrb");
        var r = orb.AddComponent<Railgunsecondary>();
        r.Damage = 1f; r.Range = 100f; r.bulletspeed = 40f;
        r.explode = Placeholder("OrbExplosion", 0);
        r.explodeSmall = Placeholder("OrbExplosionSmall", 0);
        r.explodeSmall.AddComponent<EllipsoidParticleEmitter>();
        r.FailEffect = Placeholder("OrbFizzle", 0);
        Fill(r);
        var launcher = Held(Camera(player).transform, "StrafeRailgun").gameObject.AddComponent<vp_FPWeaponShooterSecondary>();
        launcher.ProjectilePrefab = orb;
        launcher.ProjectileFiringRate = 0.5f;
        Fill(launcher);
        return r;
    }

    // A misfire on the given gun's secondary: a shot that stays before the muzzle (offset in the view's frame) and
    // strikes whatever comes between the eye and it.
    public static PlasmaMisfire AddMisfire(GameObject player, string gun, Vector3 offset)
    {
        var go = Placeholder("PlasmaMisfire", 0);
        go.AddComponent<AudioSource>();
        var m = go.AddComponent<PlasmaMisfire>();
        m.OffSetFromMuzzle = offset; m.Damage = 10f;
        var launcher = Held(Camera(player).transform, gun).gameObject.AddComponent<vp_FPWeaponShooterSecondary>();
        launcher.ProjectilePrefab = go;
        Fill(launcher);
        return m;
    }
}
