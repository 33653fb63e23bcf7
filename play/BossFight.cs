// The boss fight as the boss room's prefabs hold it, built on EnemyPrefabs.BossArena from the real classes: the boss's animator
// controller (its clips' events play the fight), two pop-up turrets on its platform that fire homing rockets, and the enemy chutes that slide
// enemies down their splines. Clip lengths, event times, speeds and sizes are the engine data's and can't be read from the
// code: they are the least that plays the fight.
using UnityEditor.Animations;
using UnityEngine;

public static class BossFight
{
    public static BossController Build(int chutes = 4)
    {
        var boss = EnemyPrefabs.BossArena();
        boss.GetComponent<Animator>().runtimeAnimatorController = Controller();
        var rocket = Rocket();
        boss.Turrets = new TurretController[2];
        for (int i = 0; i < 2; i++)
        {
            var t = EnemyPrefabs.PopUpTurret(new Vector3(i == 0 ? -6 : 6, 1.5f, 0), rocket, true, false, false, false);
            var volley = t.pattern[0];
            volley.FireRate = 4f; volley.totalLength = 8f;
            t.pattern = new[] { volley, volley };   // spiral and wave patterns (stage 0 and 2)
            t.gameObject.SetActive(true);
            boss.Turrets[i] = t;
        }
        var enemy = EnemyPrefabs.Build(typeof(Enemy_Controller), Vector3.zero);
        EnemyPrefabs.MeleeTree(enemy);
        var ammo = PlayerRig.Placeholder("ContextAmmoDrop", 0);
        var gun = PlayerRig.Placeholder("ContextGunDrop", 0);
        boss.Slides = new BossSlide[chutes];
        for (int i = 0; i < chutes; i++) boss.Slides[i] = Chute(new Vector3(-9 + 6 * i, 8, -12), enemy, ammo, gun);
        return boss;
    }

    // The intro raises the shield (its event starts the stage cycle) and goes to the idle; the Button1 and Button2 triggers play
    // the turret and the tube lever animations from the idle, whose events call the fight's AE_Button1 and AE_Button2.
    static AnimatorController Controller()
    {
        var c = new AnimatorController();
        c.AddLayer("Base Layer");
        c.AddParameter("Idle", AnimatorControllerParameterType.Float);
        var sm = c.layers[0].stateMachine;
        var intro = State(sm, "Intro", 2f, Event("EnableDamageBlockerInt", 1.5f, 1));
        var idle = State(sm, "Idle", 1f);
        ((AnimationClip)idle.motion).wrapMode = WrapMode.Loop;
        Back(intro, idle);
        foreach (var button in new[] { "Button1", "Button2" })
        {
            c.AddParameter(button, AnimatorControllerParameterType.Trigger);
            var state = State(sm, button, 1f, Event("AE_" + button, 0.5f, 0));
            idle.AddTransition(state).AddCondition(AnimatorConditionMode.If, 0f, button);
            Back(state, idle);
        }
        return c;
    }

    static AnimatorState State(AnimatorStateMachine sm, string name, float length, params AnimationEvent[] events)
    {
        var s = sm.AddState(name);
        s.motion = new AnimationClip { name = name, length = length, events = events };
        return s;
    }

    static void Back(AnimatorState from, AnimatorState to)
    {
        var t = from.AddTransition(to);
        t.hasExitTime = true; t.exitTime = 1f;
    }

    static AnimationEvent Event(string function, float time, int value)
    {
        return new AnimationEvent { functionName = function, time = time, intParameter = value };
    }

    // The turrets' rocket: health, its exploder and trail; it flies straight for a second, then turns on the player.
    static GameObject Rocket()
    {
        var go = PlayerRig.Placeholder("BossHomingRocket", 0);
        var hh = go.AddComponent<HealthHandler>();
        hh.health = hh.MaxHealth = 10f;
        var ex = go.AddComponent<Exploder>();
        ex.LayersToNotCollideWith = new int[0];
        ex.ExplosionMaxDamageRadius = ex.ExplosionMaxForceRadius = 5f;
        ex.MaxDamage = 20f; ex.MinDamage = 5f; ex.DamageID = "Rocket";
        var r = go.AddComponent<BossHomingRocket>();
        r.myHealth = hh; r.exploder = ex; r.rocketTrail = go.AddComponent<AudioSource>();
        r.Speed = 6f; r.FinalSpeed = 10f; r.MaxDeltaRotate = 360f; r.rocketRadius = 0.2f; r.Delay = 1f;
        return go;
    }

    // A chute in the wall: its door, blood emitters and sounds, and the spline from its mouth down to the floor its enemies ride.
    static BossSlide Chute(Vector3 position, GameObject enemy, GameObject ammo, GameObject gun)
    {
        var go = new GameObject("Chute");
        go.SetActive(false);
        go.transform.position = position;
        go.AddComponent<PlaygroundSplines.PlaygroundSpline>().SetPoints(Vector3.zero, new Vector3(0, -1, 2), new Vector3(0, -6, 3), new Vector3(0, -8, 5));
        go.AddComponent<SplineRider>().speed = 5f;
        var slide = go.AddComponent<BossSlide>();
        slide.Door = new GameObject("Door").transform;
        slide.Door.SetParent(go.transform, false);
        slide.rotationSpeed = 230f;
        slide.emitter = slide.Door.gameObject.AddComponent<EllipsoidParticleEmitter>();
        slide.emiiter2 = go.AddComponent<EllipsoidParticleEmitter>();
        slide.MyAudioSource = go.AddComponent<AudioSource>();
        var blood = new GameObject("BloodFlow");
        blood.transform.SetParent(go.transform, false);
        slide.BloodFlowSFX = blood.AddComponent<AudioSource>();
        blood.AddComponent<FadeAudio>();
        slide.EnemyPatterns = new[] { new BossSlide.EnemyPattern { Enemy = new[] { enemy } }, new BossSlide.EnemyPattern { Enemy = new[] { enemy, enemy } } };
        slide.ContextAmmoDrop = ammo; slide.ContextGunDrop = gun;
        go.SetActive(true);
        return slide;
    }
}
