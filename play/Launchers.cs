// The launchers and rounds that reach the player beside the weapon room's, built from the real classes: the power-up
// crate's sci-fi launcher (its cluster round, let fly, splits on the next Shoot) and generic spinfusor (its disc bursts on
// the first thing it sweeps into), the store's shoulder cannon, and the hazmat grenade the scientists lob at the player.
using BehaviorDesigner.Runtime.Tasks;
using UnityEditor.Animations;
using UnityEngine;

public static class Launchers
{
    // The game's start: the player's launchers, and the scientists' grenade (the coward scientist's too).
    public static void Join(GameObject player)
    {
        PlayerRig.AddLaunchers(player);
        Grenadier(LevelContents.Scientist());
        Grenadier(ComplexEnemies.CowardAsset());
    }

    // The scientist as the level's prefab holds him (placed in the complex's rooms and under their spawners): after each
    // shot he takes out his grenade and lobs a hazmat grenade at the player (ranged attack 1), the farther the player
    // the harder and higher; it bursts on the player or on what has health it strikes, else on its fuse (a small blast,
    // heard 10 m away).
    public static void Grenadier(GameObject scientist)
    {
        var s = scientist.GetComponent<Scientist_Controller>();
        if (s.RangedAttacks.Length > 1) return;
        var g = PlayerRig.Placeholder("HazmatGrenade", 0);
        g.layer = LayerNumber.Bullets;   // the layer the player's melee swing bats rounds back from
        var capsule = g.AddComponent<CapsuleCollider>();
        capsule.radius = 0.1f; capsule.height = 0.3f;
        var h = g.AddComponent<HazmatGrenade>();
        h.myRB = g.AddComponent<Rigidbody>();
        h.myExploder = g.AddComponent<Exploder>();
        h.myExploder.LayersToNotCollideWith = new int[0];
        h.myExploder.ExplosionMaxDamageRadius = h.myExploder.ExplosionMaxForceRadius = 4f;
        h.myExploder.MaxDamage = 30f; h.myExploder.MinDamage = 5f; h.myExploder.MaxForce = 300f;
        h.myExploder.DamageID = "GrenadeHazmat"; h.myExploder.FuseTime = 1.5f; h.myExploder.AggroTravelDistance = 10f;
        typeof(ShotgunGrenade).GetField("enemyGrenade", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(h, true);
        h.minDist = 3f; h.maxDist = 20f; h.minUpAngle = 10f; h.maxUpAngle = 35f; h.minForce = 6f; h.maxForce = 16f;
        h.XSpinForce = 5f;
        h.Dinks = new System.Collections.Generic.List<AudioClip> { EnemyPrefabs.Silence };
        var hand = scientist.transform.Find("Grenade");
        hand.localPosition = new Vector3(-0.3f, 1.3f, 0.75f);   // out before his chest (its 1.2 m Core box), else the grenade bursts in his hand
        s.RangedAttacks = new[] { s.RangedAttacks[0], new RangedAttackData { AnimatorTriggerName = "Throw", ProjectileEmitter = hand, AngleLimit = 45f, ProjectilePrefab = g } };
        scientist.GetComponent<Animator>().runtimeAnimatorController = Animator();
        var root = (ParentTask)scientist.GetComponent<BehaviorDesigner.Runtime.BehaviorTree>().GetBehaviorSource().RootTask;
        var shot = (RangeAttack)root.Children[root.Children.Count - 1];
        root.AddChild(new RangeAttack { Controller = shot.Controller, PlayerTarget = shot.PlayerTarget, NumberOfAttacks = 1, AttackType = 1 }, root.Children.Count);
    }

    // His animator: the held Shoot plays his shot (ranged attack 0); the Throw trigger shows the grenade, lets it fly a
    // third of the way in and hides the hand's grenade (ranged attack 1); each goes back to standing.
    static AnimatorController Animator()
    {
        var c = new AnimatorController();
        c.AddLayer("Base Layer");
        c.AddParameter("Shoot", AnimatorControllerParameterType.Bool);
        c.AddParameter("Throw", AnimatorControllerParameterType.Trigger);
        var sm = c.layers[0].stateMachine;
        var idle = sm.AddState("Idle");
        idle.motion = new AnimationClip { name = "Idle", length = 1f, wrapMode = WrapMode.Loop };
        var attacks = new[] { ("Shoot", "RangedAttack0", new[] { ("AE_OnRangedAttack", 0.2f, 0) }),
            ("Throw", "RangedAttack1", new[] { ("AE_ShowGrenade", 0.05f, 0), ("AE_OnRangedAttack", 0.3f, 1), ("AE_HideGrenade", 0.31f, 0) }) };
        foreach (var (parameter, tag, events) in attacks)
        {
            var attack = sm.AddState(parameter);
            attack.tag = tag;
            attack.motion = new AnimationClip { name = parameter, length = 0.8f, events = System.Array.ConvertAll(events, e => new AnimationEvent { functionName = e.Item1, time = e.Item2, intParameter = e.Item3 }) };
            idle.AddTransition(attack).AddCondition(AnimatorConditionMode.If, 0f, parameter);
            var back = attack.AddTransition(idle);
            back.hasExitTime = true; back.exitTime = 1f;
        }
        return c;
    }
}

public static partial class PlayerRig
{
    // Each added once: the sci-fi launcher "StrafeScifiShotgun" and the spinfusor "StrafeGenericSpinfusor", power-ups
    // fired until spent.
    public static void AddLaunchers(GameObject player)
    {
        var cam = Camera(player).transform;
        Physics.IgnoreLayerCollision(LayerNumber.Bullets, LayerNumber.Bullets);   // the project's collision matrix: rounds pass through each other
        if (Held(cam, "StrafeScifiShotgun") == null) AddScifiLauncher(player);
        if (Held(cam, "StrafeGenericSpinfusor") == null) AddSpinfusor(player);
        if (Held(cam, "ShoulderCannon") == null) AddShoulderCannon(player);
    }

    // The shoulder cannon, the store's passive item "ShoulderCannon": idle until the item is held, then its three charges
    // (the dots on the HUD) go with the next Shoot, one round a second, and come back one each 2 s.
    public static ShoulderCannonControl AddShoulderCannon(GameObject player)
    {
        var go = Child(Camera(player), "ShoulderCannon", new Vector3(0.4f, 0.3f, 0f));
        var round = Placeholder("ShoulderCannonBullet", 0);
        round.AddComponent<AudioSource>();
        var b = round.AddComponent<ShoulderCannonBullet>();
        b.Damage = 25f; b.Range = 100f; b.bulletspeed = 200f;
        b.m_ImpactPrefab = Placeholder("BulletHole", 0);
        b.AlwaysSpawnedImpact = Placeholder("ShoulderCannonImpact", 0);
        var flash = Placeholder("ShoulderCannonFlash", 0);
        flash.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Particles/Additive"));
        flash.AddComponent<StrafeMuzzleFlash>();
        var dots = Child(player.GetComponent<StrafeMan_Controller>().HudGameObject, "ShoulderCannonDots", Vector3.zero);
        var c = go.AddComponent<ShoulderCannonControl>();
        c.bullet = round; c.muzzleFlash = flash;
        c.dotsImage = dots.AddComponent<MeshRenderer>();
        c.dotsImage.sharedMaterial = new Material(Shader.Find("Standard"));
        c.dotsTextures = new Texture[4];
        for (int i = 0; i < 4; i++) c.dotsTextures[i] = new Texture2D(1, 1) { name = "ShoulderCannonDots" + i };
        return c;
    }

    // The sci-fi launcher: one cluster round a shot, held back while one flies; the next Shoot splits it into four
    // smaller rounds that fan out and burst where they strike.
    public static ScifiLauncher AddScifiLauncher(GameObject player)
    {
        var gun = Gun<ScifiLauncher, ShotgunBullet>(Camera(player), "StrafeScifiShotgun", 1, 0.8f, 0f, 0f, typeof(vp_FPWeapon));
        var round = Placeholder("ScifiBullet", 0);
        round.layer = LayerNumber.Bullets;
        round.AddComponent<SphereCollider>().radius = 0.15f;
        var rb = round.AddComponent<Rigidbody>();
        rb.useGravity = false;
        var b = round.AddComponent<ScifiBullet>();
        b.MyRB = rb; b.MyCenter = round.transform;
        b.MyExploder = Blast(round, 3f, 50f, 10f, "ScifiBullet");
        b.force = 25f; b.BlastSpeed = 12f; b.AmountInside = 4; b.reduction = 4; b.ProjectileSpread = 10f; b.UpAndDownSpread = 5f; b.UpAngleModifier = 0f;
        b.SmokeEffect = Placeholder("ScifiSmoke", 0);
        b.ExplosionDecal = Placeholder("ExplosionDecal", 0);
        b.Cluster_Decompress = Silence;
        Fill(b);
        gun.ProjectilePrefab = round;
        return Listed(player, gun, "", 6);
    }

    // The spinfusor: a disc flung from the muzzle at 40 m/s (plus the player's run), that bursts (3 m, up to 70) on the
    // first thing it sweeps into.
    public static vp_FPWeaponShooter AddSpinfusor(GameObject player)
    {
        var gun = Gun<vp_FPWeaponShooter, ShotgunBullet>(Camera(player), "StrafeGenericSpinfusor", 1, 0.9f, 0f, 0f, typeof(vp_FPWeapon));
        var disc = Placeholder("SpinFusorDisc", 0);
        var model = Child(disc, "DiscModel", Vector3.zero);
        model.AddComponent<MeshRenderer>();
        model.AddComponent<pb_Object>();
        disc.AddComponent<TrailRenderer>();
        var s = disc.AddComponent<SpinFusor>();
        s.Speed = 40f; s.Radius = 0.3f; s.inHeritence_0To1 = 0.5f; s.maxDamage = 70f; s.Force = 300f;
        s.explosionDamageRadius = s.explosionForceRadius = 3f;
        s.ExplosionPrefab = Placeholder("SpinFusorExplosion", 0);
        s.DecalPrefab = Placeholder("ExplosionDecal", 0);
        Blast(disc, 3f, 70f, 10f, "SpinFusor");
        var up = disc.AddComponent<SpinFusorUpgrader>();
        up.DamagePer = 10f; up.ForcePer = 20;
        Fill(s);
        gun.ProjectilePrefab = disc;
        return Listed(player, gun, "", 8);
    }
}
