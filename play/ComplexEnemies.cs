// The enemy prefabs that the first builders left out, as the game's assets hold them, built by the host from the real
// classes: the complex's ranged and acid survivors and the coward scientist (its spawn tasks, beside the rifle survivor
// and the scientist whose spacing rules name them).
using System;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using static FirstScene;

public static class ComplexEnemies
{
    // The level assets (one each, as LevelContents keeps them) that the complex's spawn tasks hand out.
    public static GameObject RangedSurvivorAsset() => LevelContents.Asset("SurvivorRanged", () => Drops(SurvivorRanged(Vector3.zero, Bullet("SurvivorRangedBullet"))));
    public static GameObject AcidSurvivorAsset() => LevelContents.Asset("SurvivorAcid", () => Drops(SurvivorAcid(Vector3.zero)));
    // The coward is a scientist (Scientist_Controller's gun, grenade and events; only its spawn rules are its own), built as
    // the scientist: his round and held shot, and (Launchers.Join) his grenade.
    public static GameObject CowardAsset() => LevelContents.Scientist("ScientistCoward", typeof(ScientistCoward_Controller));

    static GameObject Drops(GameObject enemy)
    {
        enemy.GetComponent<Enemy_Controller>().DropChance = 0.5f;
        return enemy;
    }

    // The survivor's round: a plain round that hurts what it hits, at the speed its aim leads the target by.
    static GameObject Bullet(string name)
    {
        var round = EnemyPrefabs.Round(name);
        round.bulletspeed = 60f;
        round.BulletDiameter = 0.25f;   // its aim (1.9 m over the target's feet) grazes the player's head
        return round.gameObject;
    }

    // The ranged survivor: its gun with the drop body it falls into, its aim point and the laser sight (a light and the
    // beam's renderer) that it focuses on the target for a second before the shot leaves where the laser ended.
    public static GameObject SurvivorRanged(Vector3 position, GameObject bullet)
    {
        var go = EnemyPrefabs.Build(typeof(SurvivorRanged_Controller), position);
        var s = go.GetComponent<SurvivorRanged_Controller>();
        var gun = Child(go, "Gun", new Vector3(0.3f, 1.4f, 0.4f));
        Set(s, "Gun", gun.transform);
        var drop = Child(go, "GunDrop");
        drop.AddComponent<Rigidbody>();
        drop.SetActive(false);
        Set(s, "GunRBForDeath", drop.transform);
        Set(s, "BaseAimPoint", Child(go, "AimPoint", new Vector3(0f, 1.5f, 0f)).transform);
        var laser = Child(gun, "LaserSight", Vector3.forward * 0.3f);
        laser.AddComponent<Light>().intensity = 0f;
        var beam = Mat("LaserBeam");
        beam.SetColor("_TintColor", new Color(1f, 0f, 0f, 0.5f));
        Child(laser, "Beam").AddComponent<MeshRenderer>().sharedMaterial = beam;
        Set(s, "LaserSight", laser);   // on in the prefab (its Start takes the beam's material); the aim-idle task switches it
        s.ai_rangedSurvivor_aimingSpeed = 0.1f;
        s.Hurt_Small = s.Hurt_Large = new System.Collections.Generic.List<AudioClip> { Silence };
        var emitter = Child(gun, "Emitter", Vector3.forward * 0.5f).transform;
        s.RangedAttacks = new[] { new RangedAttackData { AnimatorTriggerName = "Shoot", ProjectileEmitter = emitter, AngleLimit = 45f, ProjectilePrefab = bullet, TriggerIsBool = true } };
        // Its shot: held on, the bool plays the aimed shot, whose shot frame comes as the laser's focus ends.
        var animator = EnemyPrefabs.AttackAnimator("Shoot", AnimatorControllerParameterType.Bool, "RangedAttack0", 1.3f, "AE_OnRangedAttack", 1.05f);
        animator.AddParameter("AimIdle", AnimatorControllerParameterType.Bool);
        animator.AddParameter("Pitch Aim", AnimatorControllerParameterType.Float);
        animator.AddParameter("Yaw Aim", AnimatorControllerParameterType.Float);
        go.GetComponent<Animator>().runtimeAnimatorController = animator;
        // wake -> take the player as target -> aim-idle with the laser on him -> fire.
        EnemyPrefabs.Tree(go, 15f, (controller, target) => new Task[]
        {
            new SetAimIdle { Controller = controller, AimIdle = true, EnableLaserSight = true, AimTarget = target },
            new RangeAttack { Controller = controller, PlayerTarget = target },
        });
        return go;
    }

    // The acid survivor: it screams its anger at the player (turning to him), then runs at him with its angry loop and
    // blows itself up with its acid when he is within its range or by a last leap; its legs fly on.
    public static GameObject SurvivorAcid(Vector3 position)
    {
        var go = EnemyPrefabs.Build(typeof(SurvivorAcid_Controller), position, 60f);
        var s = go.GetComponent<SurvivorAcid_Controller>();
        var ex = Child(go, "SuicideExploder", Vector3.up).AddComponent<Exploder>();
        ex.LayersToNotCollideWith = new int[0];
        ex.ExplosionMaxDamageRadius = ex.ExplosionMaxForceRadius = 4f;
        ex.ExplosionMinDamageRadius = ex.ExplosionMinForceRadius = 1f;
        ex.MaxDamage = 40f; ex.MinDamage = 10f; ex.MaxForce = 10f; ex.MinForce = 2f;
        ex.DamageID = "SurvivorAcid"; ex.DestroyOnExplosion = false;
        Set(s, "SuicideExploder", ex);
        Set(s, "SuicideExplosionRange", 2f);
        Set(s, "SuicideLungeSpeed", 1f);
        var legs = Child(go, "ExplodedLegs");
        legs.AddComponent<Rigidbody>();
        Set(legs.AddComponent<CopyPhysicsStates>(), "PhysicsPairs", Array.CreateInstance(typeof(CopyPhysicsStates).GetNestedType("PhysicsPair", System.Reflection.BindingFlags.NonPublic), 0));
        legs.SetActive(false);
        Set(s, "ExplodedLegs", legs);
        Set(s, "BaseArmature", Child(go, "Armature"));
        Set(s, "MeshObject", Child(go, "Mesh"));
        Set(s, "SuicideExplosionSound", Silence);
        Set(s, "AngryRunLoopSound", Silence);
        s.AggroSounds.Add(Silence);
        s.Hurt_Small = s.Hurt_Large = new System.Collections.Generic.List<AudioClip> { Silence };
        s.MeleeAttacks = new[]
        {
            new MeleeAttackData { AnimatorTriggerName = "Anger", DistanceRange = 0f, Damage = 0f },   // the scream: no blow
            new MeleeAttackData { AnimatorTriggerName = "Leap", DistanceRange = 0f, Damage = 0f },    // the acid does the harm
        };
        go.GetComponent<Animator>().runtimeAnimatorController = AcidAnimator();
        // wake -> target -> scream -> wait for the anger's end, facing him -> run at him -> the leap.
        EnemyPrefabs.Tree(go, 15f, (controller, target) => new Task[]
        {
            new MeleeAttack { Controller = controller, PlayerTarget = target, AttackType = 0 },
            Set(new WaitForAngerToEnd { Controller = controller }, "RotateTowardsTransform", target),
            new SeekTargetTransform { Controller = controller, TargetTransform = target, PathUpdateDistance = 50f, StoppingPointFromTargetDistance = 3f, SeekType = SeekType.RUN, UnreachableRandomPathing = false },
            new MeleeAttack { Controller = controller, PlayerTarget = target, AttackType = 1 },
        });
        return go;
    }

    // The acid survivor's animator: Anger (its aggro cry, the scream's end as its melee event, then the anger's end),
    // the angry run (looping; each step checks whether the target is within its blast), and the leap that ends in the blast.
    static UnityEditor.Animations.AnimatorController AcidAnimator()
    {
        var c = new UnityEditor.Animations.AnimatorController();
        c.AddLayer("Base Layer");
        c.AddParameter("Anger", AnimatorControllerParameterType.Trigger);
        c.AddParameter("Leap", AnimatorControllerParameterType.Trigger);
        foreach (var p in new[] { "Walk", "Run" }) c.AddParameter(p, AnimatorControllerParameterType.Bool);
        var sm = c.layers[0].stateMachine;
        var idle = State(sm, "Idle", "", 1f, WrapMode.Loop);
        var anger = State(sm, "Anger", "MeleeAttack0", 1.2f, WrapMode.Once, Event("AE_SuicideAggro", 0.1f), Event("AE_OnMeleeAttack", 0.9f, 0), Event("AE_AngerEnd", 1f));
        var run = State(sm, "AngryRun", "", 0.5f, WrapMode.Loop, Event("AE_ExplodeTooClose", 0.2f), Event("AE_ExplodeTooClose", 0.45f));
        var leap = State(sm, "Leap", "MeleeAttack1", 1f, WrapMode.Once, Event("AE_StartLeap", 0.05f), Event("AE_AcidSuicide", 0.5f));
        idle.AddTransition(anger).AddCondition(UnityEditor.Animations.AnimatorConditionMode.If, 0f, "Anger");
        var back = anger.AddTransition(idle);
        back.hasExitTime = true; back.exitTime = 1f;
        idle.AddTransition(run).AddCondition(UnityEditor.Animations.AnimatorConditionMode.If, 0f, "Run");
        run.AddTransition(idle).AddCondition(UnityEditor.Animations.AnimatorConditionMode.IfNot, 0f, "Run");
        sm.AddAnyStateTransition(leap).AddCondition(UnityEditor.Animations.AnimatorConditionMode.If, 0f, "Leap");
        return c;
    }

    static UnityEditor.Animations.AnimatorState State(UnityEditor.Animations.AnimatorStateMachine sm, string name, string tag, float length, WrapMode wrap, params AnimationEvent[] events)
    {
        var s = sm.AddState(name);
        s.tag = tag;
        s.motion = new AnimationClip { name = name, length = length, wrapMode = wrap, events = events };
        return s;
    }

    static AnimationEvent Event(string function, float time, int value = 0)
    {
        return new AnimationEvent { functionName = function, time = time, intParameter = value };
    }


    // A hive's husk, left where the hive died: it spills scrap, a piece every 0.3 to 1 s (one to three, one hive in two).
    public static GameObject DeadHive()
    {
        var husk = PlayerRig.Placeholder("DeadHive", 0);
        var scrap = husk.AddComponent<DeadHiveScrap>();
        scrap.DropChance = 0.5f; scrap.minScrap = 1f; scrap.maxScrap = 3f;
        scrap.Scrap = PropPrefabs.ScrapPrefab();
        return husk;
    }

    // The new glutton's path: it stumbles now and then as it runs and turns aside from an enemy before it.
    public static void GluttonPath(GameObject glutton)
    {
        UnityEngine.Object.DestroyImmediate(glutton.GetComponent<Enemy_Path>());
        glutton.AddComponent<Glutton_Path>();
    }
}
