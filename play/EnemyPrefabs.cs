// The enemy prefabs as the game's assets hold them, built by the host from the real classes: the motor, path, seeker,
// animator, health, attacks and the behaviour tree (wake -> seek -> attack) each enemy runs.
using System;
using System.Reflection;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using UnityEngine.Audio;

public static class EnemyPrefabs
{
    // The scene's audio mixer that every enemy's OnEnable reads from the player's sounds.
    public static void JoinPlayer(GameObject player)
    {
        var sounds = player.GetComponent<PlayerSounds>();
        if (sounds.EnemiesMixer == null) sounds.EnemiesMixer = new AudioMixerGroup();
        if (sounds.EnemiesMixer.audioMixer == null) sounds.EnemiesMixer.audioMixer = new AudioMixer();
        StrafeMan_Controller.playerComponent.sounds = sounds;
    }

    // The loot prefabs that Resources would hold: scrap and a credit card, each a rigidbody.
    public static void Loot()
    {
        SetStatic("_ScrapPrefab", Prefab("scrapfab", typeof(Rigidbody), typeof(SphereCollider)));
        var card = Prefab("credit_card", typeof(Rigidbody), typeof(SphereCollider), typeof(Credits));
        SetStatic("_CreditsPrefab", card);
    }

    // An enemy of the given controller class (Enemy_Controller or a family's subclass), inactive until Spawn.
    public static GameObject Build(Type controller, Vector3 position, float health = 100f, string name = null)
    {
        var go = new GameObject(name ?? controller.Name) { layer = 14 };
        go.SetActive(false);
        go.transform.position = position;
        var cc = go.AddComponent<CharacterController>();
        cc.height = 2f;
        go.AddComponent<Animator>();
        go.AddComponent<AudioSource>();
        var hh = go.AddComponent<HealthHandler>();
        hh.health = health; hh.MaxHealth = health;
        if (typeof(vp_FPController).IsAssignableFrom(controller)) go.AddComponent<Enemy_EventHandler>();
        if (typeof(Enemy_Controller).IsAssignableFrom(controller)) { go.AddComponent<Seeker>(); go.AddComponent<Enemy_Path>(); }
        var c = go.AddComponent(controller);
        var ec = c as Enemy_Controller;
        if (ec != null)
        {
            ec.MeleeAttacks = new[] { new MeleeAttackData { AnimatorTriggerName = "Melee", DistanceRange = 2.5f, AngleRange = 90f, Damage = 10 } };
            ec.RangedAttacks = new RangedAttackData[0];
            ec.SeekSpeeds = new[] { 3f, 6f, 6f };
            ec.SeekAnimatorTriggerNames = new[] { "Walk", "Run", "Run" };
            ec.ControlVectorAlwaysForwards = false;   // the seek drives the control vector
        }
        return go;
    }

    // The basic enemy's tree: wake (heard or sees the player) -> take the player as target -> seek to melee range -> melee.
    public static BehaviorTree MeleeTree(GameObject enemy, float sight = 10f) { return Tree(enemy, sight, false); }

    // A shooter's tree: wake -> take the player as target -> fire from where it stands; its gun emits the given projectile.
    public static BehaviorTree RangedTree(GameObject enemy, GameObject projectile, float sight = 10f)
    {
        var emitter = new GameObject("Emitter").transform;
        emitter.SetParent(enemy.transform, false);
        emitter.localPosition = new Vector3(0, 1.5f, 0.5f);
        enemy.GetComponent<Enemy_Controller>().RangedAttacks = new[] { new RangedAttackData { AnimatorTriggerName = "Shoot", ProjectileEmitter = emitter, AngleLimit = 45f, ProjectilePrefab = projectile } };
        return Tree(enemy, sight, true);
    }

    static BehaviorTree Tree(GameObject enemy, float sight, bool ranged)
    {
        var ec = enemy.GetComponent<Enemy_Controller>();
        var bt = enemy.AddComponent<BehaviorTree>();
        bt.RestartWhenComplete = true;
        var target = new SharedTransform { Name = "Target", IsShared = true };
        bt.SetVariable("Target", target);
        var controller = new SharedEnemyController { Value = ec };
        var wake = new Selector();
        wake.AddChild(new HasAudioAggro { Controller = controller }, 0);
        wake.AddChild(new PlayerWithinSight { Controller = controller, MaxVisionDistance = sight }, 1);
        var root = new Sequence();
        root.AddChild(wake, 0);
        root.AddChild(new SetPlayerToTransform { TargetTransform = Shared(target) }, 1);
        if (ranged) root.AddChild(new RangeAttack { Controller = controller, PlayerTarget = Shared(target) }, 2);
        else
        {
            root.AddChild(new SeekTargetTransform { Controller = controller, TargetTransform = Shared(target), PathUpdateDistance = 50f, StoppingPointFromTargetDistance = 2f, SeekType = SeekType.RUN, UnreachableRandomPathing = false }, 2);
            root.AddChild(new MeleeAttack { Controller = controller, PlayerTarget = Shared(target) }, 3);
        }
        bt.GetBehaviorSource().RootTask = root;
        return bt;
    }

    // The acid wretch: its rig (base, roll, head and butt with its collider), the gibs, its lob and tri-shot bullets and the butt puff.
    public static GameObject AcidWretch(Vector3 position)
    {
        var go = Build(typeof(AcidWretch_Controller), position);
        var aw = go.GetComponent<AcidWretch_Controller>();
        var rig = SetField(aw, "BaseRig", Child(go.transform, "BaseRig", Vector3.zero));
        aw.Roll = Child(rig, "Roll", Vector3.zero);
        aw.Head = Child(aw.Roll, "Head", new Vector3(0, 0.5f, 1f));
        aw.Butt = Child(aw.Roll, "Butt", new Vector3(0, 0, -1f));
        aw.Butt.gameObject.AddComponent<SphereCollider>();
        aw.gibs = PlayerRig.Placeholder("AcidWretchGibs", 2);
        aw.SplashBullet = Prefab("AcidSplash", typeof(SphereCollider));
        aw.TriBullet = Prefab("AcidTriBullet", typeof(SphereCollider));
        aw.ButtPuff = PlayerRig.Placeholder("ButtPuff", 0);
        aw.TriSiblingBulletAngle = 10f;
        aw.FlyingSound = aw.ShootingSound = aw.GotHitSound = aw.DieSound = Silence;
        return go;
    }

    // A blood bag: a rolling ball (rigidbody, sphere collider) pathed by forces, with its events, health and burst gibs.
    public static GameObject BloodBag(Vector3 position, int vision = 5)
    {
        var go = new GameObject("BloodBag") { layer = 14 };
        go.SetActive(false);
        go.transform.position = position;
        go.AddComponent<SphereCollider>().radius = 0.5f;
        go.AddComponent<Rigidbody>();
        go.AddComponent<Animator>();
        go.AddComponent<Enemy_EventHandler>();
        var hh = go.AddComponent<HealthHandler>();
        hh.health = hh.MaxHealth = 20f;
        go.AddComponent<Seeker>();
        go.AddComponent<RigidBody_Pather>();
        var bag = go.AddComponent<BloodBag_Controller>();
        bag.minSize = bag.maxSize = 1f;
        bag.minForce = bag.maxForce = 20f;
        bag.visionDistance = vision;
        bag.gibSpawn = new[] { PlayerRig.Placeholder("BloodBagGibs", 0) };
        return go;
    }

    // A hit box of the enemy's body: a child with a box collider and its own health that passes damage to the body.
    public static BodyPartHealth BodyPart(GameObject enemy, string id, Vector3 local, float size = 0.4f)
    {
        var go = new GameObject(id) { layer = enemy.layer };
        go.transform.SetParent(enemy.transform, false);
        go.transform.localPosition = local;
        go.AddComponent<BoxCollider>().size = Vector3.one * size;
        var part = go.AddComponent<BodyPartHealth>();
        part.bodyPartID = id;
        return part;
    }

    // The gibs a body holds inactive under it, let go when it dies.
    public static GameObject Gibs(GameObject enemy)
    {
        var gibs = new GameObject("Gibs");
        gibs.transform.SetParent(enemy.transform, false);
        gibs.SetActive(false);
        return gibs;
    }

    // The boss room: the boss (health = sum of its cogs, each cog a body part with its selective damager and spinner),
    // its shield, the breakables of each stage, the ceiling panels, the door and the scene's lighting, music and overheat lights.
    public static BossController BossArena(float cogHealth = 100f, int cogs = 2, int panels = 12)
    {
        new GameObject("LightingSceneAdjuster").AddComponent<LightingSceneAdjuster>().BossFightSettings = new LightingSceneAdjuster.SceneRenderSettings();
        MiniGameScenes.BuildMusicController();
        new GameObject("Overheat").AddComponent<testOverheat>().lights = new Light[0];
        var go = new GameObject("Boss");
        go.SetActive(false);
        go.AddComponent<Animator>();
        var health = go.AddComponent<BossHealthHandler>();
        health.CogHealths = new HealthHandler[cogs];
        var boss = go.AddComponent<BossController>();
        boss.cogDamagers = new SelectiveDamager[cogs];
        for (int i = 0; i < cogs; i++)
        {
            var cog = new GameObject("Cog" + i);
            cog.transform.SetParent(go.transform, false);
            var part = cog.AddComponent<BodyPartHealth>();
            part.health = cogHealth;
            health.CogHealths[i] = part;
            boss.cogDamagers[i] = cog.AddComponent<SelectiveDamager>();
            boss.cogDamagers[i].DamageID = "Bullet";
            cog.AddComponent<RotateTransform>().Rotation = new Vector3(0, 0, 90);
        }
        health.health = cogHealth * cogs;
        boss.Buttons = new bool[2]; boss.Levers = new bool[3]; boss.DamageMilestone = new bool[4];
        boss.HealthMileStones = new System.Collections.Generic.List<int>();
        for (int i = 1; i <= 4; i++) boss.HealthMileStones.Add((int)(cogHealth * cogs * (4 - i) / 4));
        boss.Stage1Breakables = Breakables("Stage1", 2); boss.Stage2Breakables = Breakables("Stage2", 2);
        boss.Stage3Breakables = Breakables("Stage3", 2); boss.Stage4Breakables = Breakables("Stage4", 2);
        boss.Turrets = new TurretController[0];
        boss.Slides = new BossSlide[0];
        boss.Door = new GameObject("BossDoor");
        boss.BloodFillUp = new GameObject("BloodFillUp");
        boss.DamageBlocker = new GameObject("DamageBlocker");
        boss.ShieldOn = go.AddComponent<AudioSource>(); boss.ShieldOff = go.AddComponent<AudioSource>(); boss.ShieldLoop = go.AddComponent<AudioSource>();
        var ceiling = new GameObject("Ceiling");
        boss.PanelController = ceiling.AddComponent<BossCeilingPanels>();
        var list = new System.Collections.Generic.List<GameObject>();
        for (int i = 0; i < panels; i++)
        {
            var panel = new GameObject("Panel" + i);
            panel.transform.SetParent(ceiling.transform, false);
            list.Add(panel);
        }
        typeof(BossCeilingPanels).GetField("Panels", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(boss.PanelController, list);
        typeof(BossCeilingPanels).GetField("maxTimeBetween", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(boss.PanelController, 0.2f);
        go.SetActive(true);
        return boss;
    }

    static HealthHandler[] Breakables(string name, int n)
    {
        var list = new HealthHandler[n];
        for (int i = 0; i < n; i++) list[i] = new GameObject(name + "Breakable" + i).AddComponent<HealthHandler>();
        return list;
    }

    // A reference to a tree variable by name, as the designer stores it; the tree binds it when it starts.
    static SharedTransform Shared(SharedTransform v) { return new SharedTransform { Name = v.Name, IsShared = true }; }

    public static readonly AudioClip Silence = AudioClip.Create("silence", 441, 1, 44100, false);

    static Transform Child(Transform parent, string name, Vector3 local)
    {
        var t = new GameObject(name).transform;
        t.SetParent(parent, false);
        t.localPosition = local;
        return t;
    }

    static T SetField<T>(object target, string field, T value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
        return value;
    }

    static GameObject Prefab(string name, params Type[] components)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        foreach (var t in components) go.AddComponent(t);
        return go;
    }

    static void SetStatic(string field, object value)
    {
        typeof(Enemy_Controller).GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);
    }
}
