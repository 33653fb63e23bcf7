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
        player.GetComponent<StrafeMan_Controller>().sounds = sounds;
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
        var go = new GameObject(name ?? controller.Name) { layer = LayerNumber.Enemies };
        go.SetActive(false);
        go.transform.position = position;
        Equip(go, controller, health);
        return go;
    }

    // An enemy's body, animator, health, pathing and controller with its default attacks, on the given object.
    static void Equip(GameObject go, Type controller, float health)
    {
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
            ec.fovReferenceTransform = Child(go.transform, "Eyes", new Vector3(0, 1f, 0.6f));   // in front of its own body
        }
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

    // A shooter's animator: the Shoot trigger plays its shot (tagged as ranged attack 0), whose shot frame a third of the
    // way in calls AE_OnRangedAttack; then it goes back to standing.
    public static UnityEditor.Animations.AnimatorController RangedAnimator()
    {
        return AttackAnimator("Shoot", AnimatorControllerParameterType.Trigger, "RangedAttack0", 0.6f, "AE_OnRangedAttack", 0.2f);
    }

    // An attacker's animator: the parameter plays the attack state (tagged for the attack's index 0), whose event at the
    // given time calls the attack; then it goes back to standing.
    internal static UnityEditor.Animations.AnimatorController AttackAnimator(string parameter, AnimatorControllerParameterType type, string tag, float length, string function, float time)
    {
        var c = new UnityEditor.Animations.AnimatorController();
        c.AddLayer("Base Layer");
        c.AddParameter(parameter, type);
        var sm = c.layers[0].stateMachine;
        var idle = sm.AddState("Idle");
        idle.motion = new AnimationClip { name = "Idle", length = 1f, wrapMode = WrapMode.Loop };
        var attack = sm.AddState(parameter);
        attack.tag = tag;
        attack.motion = new AnimationClip { name = parameter, length = length, events = new[] { new AnimationEvent { functionName = function, time = time, intParameter = 0 } } };
        idle.AddTransition(attack).AddCondition(UnityEditor.Animations.AnimatorConditionMode.If, 0f, parameter);
        var back = attack.AddTransition(idle);
        back.hasExitTime = true; back.exitTime = 1f;
        return c;
    }

    static BehaviorTree Tree(GameObject enemy, float sight, bool ranged, int attacks = 1)
    {
        return Tree(enemy, sight, (controller, target) => ranged
            ? new Task[] { new RangeAttack { Controller = controller, PlayerTarget = Shared(target), NumberOfAttacks = attacks } }
            : new Task[] { new SeekTargetTransform { Controller = controller, TargetTransform = Shared(target), PathUpdateDistance = 50f, StoppingPointFromTargetDistance = 2f, SeekType = SeekType.RUN, UnreachableRandomPathing = false },
                new MeleeAttack { Controller = controller, PlayerTarget = Shared(target) } });
    }

    // An enemy's tree: wake (heard, or sees the player within `sight`) -> take the player as target -> the given steps.
    public static BehaviorTree Tree(GameObject enemy, float sight, Func<SharedEnemyController, SharedTransform, Task[]> steps)
    {
        var bt = enemy.AddComponent<BehaviorTree>();
        bt.RestartWhenComplete = true;
        var target = new SharedTransform { Name = "Target", IsShared = true };
        bt.SetVariable("Target", target);
        var controller = new SharedEnemyController { Value = enemy.GetComponent<Enemy_Controller>() };
        var wake = new Selector();
        wake.AddChild(new HasAudioAggro { Controller = controller }, 0);
        wake.AddChild(new PlayerWithinSight { Controller = controller, MaxVisionDistance = sight }, 1);
        var root = new Sequence();
        root.AddChild(wake, 0);
        root.AddChild(new SetPlayerToTransform { TargetTransform = Shared(target) }, 1);
        int i = 2;
        foreach (var step in steps(controller, Shared(target))) root.AddChild(step, i++);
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
        var go = new GameObject("BloodBag") { layer = LayerNumber.Enemies };
        go.SetActive(false);
        go.transform.position = position;
        go.AddComponent<SphereCollider>().radius = 0.5f;
        go.AddComponent<Rigidbody>();
        go.AddComponent<Animator>();
        go.AddComponent<Enemy_EventHandler>();
        var hh = go.AddComponent<HealthHandler>();
        hh.health = hh.MaxHealth = 20f;
        go.AddComponent<Seeker>();
        go.AddComponent<BloodBagPather>();   // the blood bag's own pather: it rolls on the floor, pressed down as it goes
        var bag = go.AddComponent<BloodBag_Controller>();
        bag.minSize = bag.maxSize = 1f;
        bag.minForce = bag.maxForce = 20f;
        bag.visionDistance = vision;
        bag.gibSpawn = new[] { PlayerRig.Placeholder("BloodBagGibs", 0) };
        return go;
    }

    // A glutton (either kind): its weapons (one is picked at start), its head, melee sounds and run/walk speeds.
    public static GameObject Glutton(Type controller, Vector3 position)
    {
        var go = Build(controller, position);
        var g = go.GetComponent<Enemy_Controller>();
        var weapons = new System.Collections.Generic.List<GameObject>();
        for (int i = 0; i < 2; i++) weapons.Add(Child(go.transform, "Cleaver" + i, new Vector3(0.5f, 1f, 0.3f)).gameObject);
        var field = g.GetType().GetField("gluttonWeapons");
        field.SetValue(g, field.FieldType.IsArray ? weapons.ToArray() : weapons);
        var head = BodyPart(go, "Head", new Vector3(0, 2.2f, 0));
        var glutton2 = g as Glutton2_Controller;
        if (glutton2 != null) { glutton2.Head = head; glutton2.NormalFootsteps = new[] { Silence }; ComplexEnemies.GluttonPath(go); }
        g.GetType().GetField("meleeSounds")?.SetValue(g, new[] { Silence });
        g.Hurt_Small = new System.Collections.Generic.List<AudioClip> { Silence }; g.Hurt_Large = g.Hurt_Small;
        g.RunSpeed = 0.3f; g.WalkSpeed = 0.1f;
        g.ControlVectorAlwaysForwards = glutton2 == null;   // the old glutton runs forwards, turned along its path
        return go;
    }

    // A harvester: its two floor casts, the pop-up burst, three prunable gib spawners, its tree (spit, then melee) with its "In Cave" switch.
    public static GameObject Harvester(Vector3 position)
    {
        var go = Build(typeof(Harvester_Controller), position);
        var h = go.GetComponent<Harvester_Controller>();
        SetField(h, "CastDownPoint1", Child(go.transform, "Cast1", new Vector3(0, 0.5f, 0.5f)));
        SetField(h, "CastDownPoint2", Child(go.transform, "Cast2", new Vector3(0, 0.5f, -0.5f)));
        SetField(h, "PopUpParticleFX", PlayerRig.Placeholder("HarvesterPopUp", 0));
        for (int i = 0; i < 3; i++) Child(go.transform, "Gib" + i, Vector3.up).gameObject.AddComponent<GibSpawner>().Prune = true;
        h.OriginalTransforms = new System.Collections.Generic.List<Transform>();
        h.Hurt_Small = h.Hurt_Large = new System.Collections.Generic.List<AudioClip> { Silence };
        h.MeleeAttacks[0].TriggerIsBool = true;   // wake -> lob its spit -> seek the player -> its swing (bool held), whose blow hits
        EnemyParts.HarvesterTree(go).SetVariable("In Cave", new SharedBool());
        return go;
    }

    // The scene's sun: a directional light that the lighting adjuster holds as current.
    public static Light Sun(Vector3 euler)
    {
        var light = new GameObject("Sun").AddComponent<Light>();
        light.type = LightType.Directional;
        light.transform.rotation = Quaternion.Euler(euler);
        var adjuster = UnityEngine.Object.FindObjectOfType<LightingSceneAdjuster>() ?? new GameObject("LightingSceneAdjuster").AddComponent<LightingSceneAdjuster>();
        adjuster.CurrentDirectional = light;
        LightingSceneAdjuster.TheLightingSceneAdjuster = adjuster;
        return light;
    }

    // A walking turret (Turret_Controller or the merchant's): legs with their sound, neck, head tracker, fire light, muzzle
    // flash with its light, its bullet and the parts it bursts into.
    public static GameObject WalkingTurret(Type controller, Vector3 position)
    {
        var go = Build(controller, position);
        var t = go.GetComponent<Turret_Controller>();
        Child(go.transform, "turret_body", Vector3.zero).gameObject.AddComponent<AudioSource>();
        t.Neck = Child(go.transform, "Neck", new Vector3(0, 1.2f, 0)).gameObject;
        t.HeadTrack = Child(t.Neck.transform, "HeadTrack", new Vector3(0, 0.3f, 0.3f)).gameObject;
        t.myFireLight = Child(t.HeadTrack.transform, "FireLight", Vector3.forward * 0.3f).gameObject.AddComponent<Light>();
        t.myMuzzleFlash = Child(t.HeadTrack.transform, "MuzzleFlash", Vector3.forward * 0.3f).gameObject;
        t.myMuzzleFlash.AddComponent<Light>();
        t.myBullet = PlayerRig.Placeholder("TurretBullet", 0);
        t.myFriendlyBullet = PlayerRig.Placeholder("FriendlyTurretBullet", 0);
        var parts = PlayerRig.Placeholder("TurretParts", 0);
        for (int i = 0; i < 2; i++) Child(parts.transform, "Part" + i, Vector3.up * i).gameObject.AddComponent<Rigidbody>();
        t.deathPrefab = new[] { parts };
        t.Hurt_Small = t.Hurt_Large = new System.Collections.Generic.List<AudioClip> { Silence };
        return go;
    }

    // The new turret: head and muzzle, the recoil on its head, its walking sound and the tree's target it aims at; its
    // tree (wake -> the player as target -> a shot) plays its shot, whose event fires its bullet (Shoot2), time after time.
    public static GameObject TurretNew(Vector3 position, Transform target)
    {
        var go = Build(typeof(TurretNew_Controller), position);
        var t = go.GetComponent<TurretNew_Controller>();
        TurretHead(t);
        t.RangedAttacks = new[] { new RangedAttackData { AnimatorTriggerName = "Shoot", ProjectileEmitter = t.MuzzleTransform, AngleLimit = 180f, ProjectilePrefab = t.myBullet } };
        go.GetComponent<Animator>().runtimeAnimatorController = AttackAnimator("Shoot", AnimatorControllerParameterType.Trigger, "RangedAttack0", 0.5f, "Shoot2", 0.2f);
        Tree(go, 10f, true, -1).GetVariable("Target").SetValue(target);
        t.DeathPrefabs = new[] { PlayerRig.Placeholder("TurretNewParts", 0) };   // the parts it bursts into
        t.MerchantBullet = Round("MerchantBullet").gameObject;   // fired once the merchant is angered (TurretNew_Controller.Start)
        return go;
    }

    // The new turret's head and muzzle, the recoil on its head, its walking sound and bullet.
    static void TurretHead(TurretNew_Controller t)
    {
        var go = t.gameObject;
        t.HeadTransform = Child(go.transform, "Head", new Vector3(0, 1.2f, 0));
        t.MuzzleTransform = Child(t.HeadTransform, "Muzzle", Vector3.forward * 0.5f);
        t.shootingAnimComponent = t.HeadTransform.gameObject.AddComponent<TurretHeadBlast>();
        t.myMuzzleFlash = Child(t.MuzzleTransform, "MuzzleFlash", Vector3.zero).gameObject;
        t.WalkingSource = go.AddComponent<AudioSource>();
        t.myBullet = Round("TurretBullet").gameObject;
        t.DeathPrefabs = new GameObject[0];
    }

    // The trappy drone: a hovering rigidbody with its trail, flashing screen, stripes, fan blades, body and the
    // battery pack it leaves.
    public static GameObject TrappyDrone(Vector3 position)
    {
        var go = new GameObject("TrappyDrone") { layer = LayerNumber.Enemies };
        go.SetActive(false);
        go.transform.position = position;
        go.AddComponent<BoxCollider>();
        go.AddComponent<Rigidbody>().isKinematic = true;
        var hh = go.AddComponent<HealthHandler>();
        hh.health = hh.MaxHealth = 30f;
        var d = go.AddComponent<TrappyDroneController>();
        d.myTrail = go.AddComponent<LineRenderer>();
        d.Screen = Child(go.transform, "Screen", Vector3.forward * 0.3f).gameObject;
        d.Stripes = Child(go.transform, "Stripes", Vector3.zero).gameObject.AddComponent<MeshRenderer>();
        d.StripesScroll = d.Stripes.gameObject.AddComponent<TextureScrolling>();
        d.MainBody = new[] { Child(go.transform, "Body", Vector3.zero).gameObject.AddComponent<MeshRenderer>() };
        d.FanBlades = new textureAnimator[2];
        for (int i = 0; i < 2; i++)
        {
            var fan = Child(go.transform, "Fan" + i, Vector3.up * 0.2f).gameObject;
            fan.AddComponent<MeshRenderer>();
            d.FanBlades[i] = fan.AddComponent<textureAnimator>();
        }
        d.ParticleEffect = Child(go.transform, "Dissipate", Vector3.zero).gameObject;
        d.ParticleEffect.SetActive(false);
        d.LightBody = Child(go.transform, "LightBody", Vector3.zero).gameObject.AddComponent<MeshRenderer>();
        d.LightBody.gameObject.SetActive(false);
        d.batteryPack = PlayerRig.Placeholder("BatteryPack", 0);
        return go;
    }

    // The old stalker: neck and head that look at its target, the head tracker its bullets leave from, and its bullet.
    public static GameObject Stalker(Vector3 position)
    {
        var go = Build(typeof(Stalker_Controller), position);
        var s = go.GetComponent<Stalker_Controller>();
        s.Neck = Child(go.transform, "Neck", new Vector3(0, 1.6f, 0)).gameObject;
        s.head = Child(s.Neck.transform, "Head", new Vector3(0, 0.2f, 0)).gameObject;
        s.HeadTrack = Child(s.head.transform, "HeadTrack", Vector3.forward * 0.3f).gameObject;
        s.MyBullet = PlayerRig.Placeholder("StalkerBullet", 0);
        s.lifesNotFairSon = Vector3.zero;
        s.startState = Enemy_Controller.StartState.Patrol;
        s.Hurt_Small = s.Hurt_Large = new System.Collections.Generic.List<AudioClip> { Silence };
        return go;
    }

    // The companion drone: a kinematic body with its model, the pistol bullet it fires and its muzzle flash.
    public static GameObject EmpathyDrone(Vector3 position)
    {
        var go = new GameObject("EmpathyDrone");
        go.SetActive(false);
        go.transform.position = position;
        go.AddComponent<Rigidbody>().isKinematic = true;
        Child(go.transform, "Model", Vector3.zero).gameObject.AddComponent<MeshRenderer>();
        var d = go.AddComponent<EmpathyDroneControl>();
        d.bullet = Round("DroneBullet").gameObject;
        d.muzzleFlash = PlayerRig.Placeholder("DroneFlash", 0);
        return go;
    }

    // A rifle survivor: its skinned model's root bone, the gun it holds with the drop body it falls into, muzzle flash
    // light and smoke; it fires the given bullet by the ranged tree.
    public static GameObject SurvivorRifle(Vector3 position, GameObject bullet)
    {
        var go = Build(typeof(SurvivorRifle_Controller), position);
        var s = go.GetComponent<SurvivorRifle_Controller>();
        var model = Child(go.transform, "Model", Vector3.zero).gameObject.AddComponent<SkinnedMeshRenderer>();
        model.rootBone = Child(go.transform, "Root", Vector3.up);
        var gun = SetField(s, "Gun", Child(model.rootBone, "Rifle", new Vector3(0.3f, 0.4f, 0.4f)));
        Child(gun, "RifleMag", Vector3.zero).gameObject.SetActive(false);
        SetField(s, "GunRBForDeath", Child(go.transform, "RifleDrop", Vector3.zero)).gameObject.SetActive(false);
        SetField(s, "MuzzleFlash", Child(gun, "Flash", Vector3.forward).gameObject.AddComponent<Light>()).enabled = false;
        SetField(s, "SmokeEmitter", gun.gameObject.AddComponent<EllipsoidParticleEmitter>());
        RangedTree(go, bullet);
        return go;
    }

    // A plain round that hurts what it hits (10), with its sound and the hole it leaves.
    public static PistolBullet Round(string name)
    {
        var bullet = PlayerRig.Placeholder(name, 0);
        bullet.AddComponent<AudioSource>();
        var round = bullet.AddComponent<PistolBullet>();
        round.Damage = 10f;
        round.m_ImpactPrefab = PlayerRig.Placeholder("BulletHole", 0);
        return round;
    }

    // The turret buddy prefab: a rigidbody thrown from the player's muzzle, its pickup (the consumable it is again once
    // switched off) off and its two screens lit; a new turret on the player's side (turretBud) whose tree, while the
    // nearest enemy that HostileEnemy picks is in range, plays its shot, whose event fires its pistol bullet (Shoot2).
    public static GameObject TurretBuddy()
    {
        return LevelRooms.Prefab("TurretBuddy", go =>
        {
            go.AddComponent<BoxCollider>().size = Vector3.one * 0.4f;
            go.AddComponent<Rigidbody>();
            var item = go.AddComponent<InventoryItem>();
            item.ItemName = "StrafeTurretBuddy"; item.Quantity = 1; item.consumable = true; item.Description = "Turret buddy";
            item.enabled = false;
            var bud = go.AddComponent<TurretBuddyController>();
            bud.screens = new[] { Child(go.transform, "Screen0", Vector3.up * 0.2f).gameObject, Child(go.transform, "Screen1", Vector3.up * 0.3f).gameObject };
            Equip(go, typeof(TurretNew_Controller), 50f);
            var t = go.GetComponent<TurretNew_Controller>();
            TurretHead(t);
            t.turretBud = true;
            var b = Round("BuddyBullet");
            b.Range = 30f; b.bulletspeed = 200f;
            t.myBullet = b.gameObject;
            t.RangedAttacks = new[] { new RangedAttackData { AnimatorTriggerName = "Shoot", ProjectileEmitter = t.MuzzleTransform, AngleLimit = 180f, ProjectilePrefab = t.myBullet } };
            go.GetComponent<Animator>().runtimeAnimatorController = AttackAnimator("Shoot", AnimatorControllerParameterType.Trigger, "RangedAttack0", 0.5f, "Shoot2", 0.2f);
            go.AddComponent<HostileEnemy>().Radius = 15f;
            var bt = go.AddComponent<BehaviorTree>();
            bt.RestartWhenComplete = true;
            var target = new SharedTransform { Name = "Target", IsShared = true };
            bt.SetVariable("Target", target);
            var controller = new SharedEnemyController { Value = t };
            var root = new Sequence();
            root.AddChild(new TargetWithinRange { Range = 15f, Controller = controller, TargetTransform = Shared(target) }, 0);
            root.AddChild(new RangeAttack { Controller = controller, PlayerTarget = Shared(target), NumberOfAttacks = -1 }, 1);
            bt.GetBehaviorSource().RootTask = root;
        });
    }

    // A jellyfish (or its big kind): a floating rigidbody with no gravity, its animated model as first child, its health,
    // the body it leaves when it bursts and its sounds.
    public static GameObject Jelly(Type kind, Vector3 position, float health = 10f)
    {
        var go = new GameObject(kind.Name) { tag = "Jelly" };
        go.SetActive(false);
        go.transform.position = position;
        go.AddComponent<SphereCollider>().radius = 0.5f;
        go.AddComponent<Rigidbody>().useGravity = false;
        var model = Child(go.transform, "Model", Vector3.zero).gameObject;
        model.AddComponent<Animator>();
        var hh = go.AddComponent<HealthHandler>();
        hh.health = hh.MaxHealth = health;
        var j = (JellyFish)go.AddComponent(kind);
        j.YOffset = 1f; j.Speed = 300f; j.AngrySpeed = 600f; j.acel = 20f; j.decel = 5f;
        j.Deadbody = PlayerRig.Placeholder("JellyBody", 0);
        j.hurtSounds = new System.Collections.Generic.List<AudioClip> { Silence };
        j.aggro = new System.Collections.Generic.List<AudioClip> { Silence };
        j.group = new AudioMixerGroup();
        var big = j as BigJellyFish;
        if (big != null)   // the big one: its two-material skin that fades, the puff it farts, its calls and its death hook
        {
            var skin = model.AddComponent<SkinnedMeshRenderer>();
            skin.sharedMaterials = new[] { new Material(Shader.Find("Standard")), new Material(Shader.Find("Standard")) };
            big.Puff = Child(go.transform, "Puff", Vector3.back).gameObject;
            big.Puff.AddComponent<ParticleSystem>();
            big.PersueClips = big.AggroAudioClips = big.Ambience = new[] { Silence };
            model.AddComponent<StrippedEnemyController>();
        }
        return go;
    }

    // A wall hive (Hive1): its animator, the body the player's rounds strike (0.4 m out of the wall, clear of what it lets
    // out), health, the spawn point in front of it, what it releases and the husk it leaves.
    // The spawn point is the centre of the clear 1 m sphere its placing test keeps before the wall (1.01 m out), so a
    // jellyfish (0.5 m) leaves it clear of the wall rather than touching it and bursting (JellyFish.OnCollisionEnter).
    public static Hive1 WallHive(Vector3 position, Quaternion facing, GameObject spawn)
    {
        var go = new GameObject("Hive1") { layer = LayerNumber.Enemies };
        go.SetActive(false);
        go.transform.SetPositionAndRotation(position, facing);
        go.AddComponent<Animator>();
        var body = go.AddComponent<BoxCollider>();
        body.center = new Vector3(0f, 0f, 0.2f); body.size = new Vector3(1f, 1f, 0.4f);
        var hh = go.AddComponent<HealthHandler>();
        hh.health = hh.MaxHealth = 50f;
        var h = go.AddComponent<Hive1>();
        h.SpawnLocation = Child(go.transform, "SpawnLocation", Vector3.forward * 1.01f);
        h.JellyFish = spawn;
        h.DeadHive = ComplexEnemies.DeadHive();
        return h;
    }

    // The new stalker: its rig root, muzzle light, skull, hurt and death sounds, no slide effects; it fires the given
    // bullet by the ranged tree.
    public static GameObject Stalker2(Vector3 position, GameObject bullet)
    {
        var go = Build(typeof(Stalker2_Controller), position);
        var s = go.GetComponent<Stalker2_Controller>();
        s.rigRoot = Child(go.transform, "RigRoot", Vector3.up);
        s.MuzzleLight = Child(s.rigRoot, "MuzzleLight", new Vector3(0, 0.5f, 0.5f)).gameObject.AddComponent<Light>();
        s.MuzzleLight.enabled = false;
        s.Skull = Child(s.rigRoot, "Skull", Vector3.up).gameObject;
        s.hurtSFX = s.dieSFX = new[] { Silence };
        s.group = new AudioMixerGroup();
        s.SlideFX = new ParticleSystem[0];
        s.Hurt_Small = s.Hurt_Large = new System.Collections.Generic.List<AudioClip> { Silence };
        RangedTree(go, bullet);
        return go;
    }

    // A scientist: his gun between holster and hand, grenade, skinned body with its skins, mask, the end level's guns
    // (one slot per shooter type) and the ranged tree firing the given bullet.
    public static GameObject Scientist(Type controller, Vector3 position, GameObject bullet)
    {
        var go = Build(controller, position);
        var s = go.GetComponent<Scientist_Controller>();
        var holster = SetField(s, "gunHolsterPos", Child(go.transform, "Holster", new Vector3(0.3f, 1f, 0)));
        SetField(s, "gunWieldPos", Child(go.transform, "Hand", new Vector3(0.3f, 1.3f, 0.4f)));
        SetField(s, "gunMesh", Child(holster, "Gun", Vector3.zero));
        SetField(s, "grenadeMesh", Child(go.transform, "Grenade", new Vector3(-0.3f, 1.3f, 0.3f))).gameObject.SetActive(false);
        var body = SetField(s, "ScientistRenderer", Child(go.transform, "Body", Vector3.zero).gameObject.AddComponent<SkinnedMeshRenderer>());
        SetField(s, "Skins", new[] { new Material(Shader.Find("Standard")) });
        SetField(s, "Mask", Child(body.transform, "Mask", Vector3.up * 1.7f).gameObject);
        s.EndGuns = new GameObject[5];
        for (int i = 0; i < 5; i++) { s.EndGuns[i] = Child(go.transform, "EndGun" + i, new Vector3(0.3f, 1.3f, 0.4f)).gameObject; s.EndGuns[i].SetActive(false); }
        s.Hurt_Small = s.Hurt_Large = new System.Collections.Generic.List<AudioClip> { Silence };
        RangedTree(go, bullet).SetVariable("Shooter Type", new SharedInt());
        return go;
    }

    // A carrier: its leap hitbox, sounds and mixer; it clings to the wall behind it or the ceiling above where it is put.
    public static GameObject Carrier(Vector3 position)
    {
        var go = Build(typeof(Carrier_Controller), position);
        var c = go.GetComponent<Carrier_Controller>();
        c.LeapAttackCapsuleHitbox = new Carrier_Controller.CapsuleDef { Height = 1.5f, Radius = 0.6f };
        c.LandingSound = c.DeathSound = c.WalkingLoop = Silence;
        c.Mixer = new AudioMixerGroup();
        c.Hurt_Small = c.Hurt_Large = new System.Collections.Generic.List<AudioClip> { Silence };
        return go;
    }

    // The pop-up turret: its base and cannon, each raised by a tween, its collider, smoke, spark, warning and moving
    // sounds, and one bullet pattern (the given shots per volley around it, every half second for a second, looping).
    public static TurretController PopUpTurret(Vector3 position, GameObject projectile, params bool[] shots)
    {
        var go = new GameObject("PopUpTurret") { layer = LayerNumber.Enemies };
        go.SetActive(false);
        go.transform.position = position;
        var hh = go.AddComponent<HealthHandler>();
        hh.health = hh.MaxHealth = 50f;
        var t = go.AddComponent<TurretController>();
        t.myCollider = go.AddComponent<BoxCollider>();
        t.AnimatingTransforms = new Transform[2];
        for (int i = 0; i < 2; i++)
        {
            t.AnimatingTransforms[i] = Child(go.transform, i == 0 ? "Base" : "Cannon", Vector3.down);
            var rise = t.AnimatingTransforms[i].gameObject.AddComponent<DG.Tweening.DOTweenAnimation>();
            rise.animationType = DG.Tweening.DOTweenAnimationType.LocalMove;
            rise.endValueV3 = Vector3.up * 0.5f; rise.duration = 0.3f; rise.autoPlay = false; rise.autoKill = false;
        }
        t.SmokeFire = Child(go.transform, "SmokeFire", Vector3.zero).gameObject;
        t.SmokeFire.SetActive(false);
        t.Spark = PlayerRig.Placeholder("Spark", 0);
        t.WarningSource = go.AddComponent<AudioSource>(); t.MovingSource = go.AddComponent<AudioSource>();
        t.UpSFX = t.DownSFX = new[] { Silence };
        t.pattern = new[] { new TurretController.BulletPattern { PossibleEmissionPoints = shots.Length, FireRate = 0.5f, totalLength = 1f, loop = true,
            RotationDrift = 10f, Projectile = projectile, Points = new[] { new TurretController.twoDEnabler { Ps = shots } } } };
        return t;
    }

    // The war machine: the spark its hits throw and the tree's target it turns to; its tree (wake -> the player as
    // target -> fire from where it stands) plays its shot, whose event fires its round.
    public static GameObject WarMachine(Vector3 position, Quaternion facing, Transform target)
    {
        var go = Build(typeof(WarMachine_Controller), position);
        go.transform.rotation = facing;
        go.GetComponent<WarMachine_Controller>().Spark = PlayerRig.Placeholder("Spark", 0);
        RangedTree(go, Round("WarMachineRound").gameObject).GetVariable("Target").SetValue(target);
        HeldShot(go);
        return go;
    }

    // A shooter's shot held while it attacks: the Shoot bool plays its shot (AE_OnRangedAttack) again and again until the
    // attack ends, so a shot refused (the player past its aim) is followed by the next.
    public static void HeldShot(GameObject go)
    {
        go.GetComponent<Enemy_Controller>().RangedAttacks[0].TriggerIsBool = true;
        go.GetComponent<Animator>().runtimeAnimatorController = AttackAnimator("Shoot", AnimatorControllerParameterType.Bool, "RangedAttack0", 0.6f, "AE_OnRangedAttack", 0.2f);
    }

    // The old hive: its animator, the body the player's rounds strike (as the wall hive's), health, the spawn point in
    // front of it, its jelly and blood bag prefabs and its husk.
    public static Hive OldHive(Vector3 position, GameObject jelly)
    {
        var go = new GameObject("Hive") { layer = LayerNumber.Enemies };
        go.SetActive(false);
        go.transform.position = position;
        go.AddComponent<Animator>();
        var body = go.AddComponent<BoxCollider>();
        body.center = new Vector3(0f, 0f, 0.2f); body.size = new Vector3(1f, 1f, 0.4f);
        var hh = go.AddComponent<HealthHandler>();
        hh.health = hh.MaxHealth = 50f;
        var h = go.AddComponent<Hive>();
        h.spawnLocation = Child(go.transform, "SpawnLocation", Vector3.forward * 0.5f);
        h.jelly = jelly; h.spawnsJelly = true;
        h.deadHive = ComplexEnemies.DeadHive();
        return h;
    }

    // The old path-following jellyfish the old hive releases: seeker, animated model, health and the body it bursts into.
    public static GameObject JellyAi()
    {
        var go = PlayerRig.Placeholder("JellyAi", 0);
        go.tag = "Jelly";
        go.AddComponent<Seeker>();
        Child(go.transform, "Model", Vector3.zero).gameObject.AddComponent<Animator>();
        var hh = go.AddComponent<HealthHandler>();
        hh.health = hh.MaxHealth = 10f;
        var j = go.AddComponent<JellyFishAi>();
        j.SeekSpeed = 0.05f; j.WalkSpeed = 0.02f; j.accel = 0.01f; j.decel = 0.005f; j.PissedAggro = 0f;
        j.deadBody = PlayerRig.Placeholder("JellyBody", 0);
        j.hurtSounds = j.aggro = new System.Collections.Generic.List<AudioClip> { Silence };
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
        var go = new GameObject("Boss") { layer = LayerNumber.Enemies };
        go.SetActive(false);
        go.AddComponent<Animator>();
        var health = go.AddComponent<BossHealthHandler>();
        health.CogHealths = new HealthHandler[cogs];
        var boss = go.AddComponent<BossController>();
        boss.cogDamagers = new SelectiveDamager[cogs];
        for (int i = 0; i < cogs; i++)
        {
            var part = BodyPart(go, "Cog" + i, new Vector3((i - (cogs - 1) / 2f) * 1.2f, 0.6f, 0f), 1.2f);   // side by side on the boss's front
            var cog = part.gameObject;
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
        boss.Door = new GameObject("BossDoor");   // its panel slides up when the boss dies
        boss.Door.SetActive(false);
        var leaf = Child(boss.Door.transform, "DoorPanel", new Vector3(0f, 2f, 12f));
        leaf.gameObject.AddComponent<BoxCollider>().size = new Vector3(4f, 4f, 0.5f);
        var open = leaf.gameObject.AddComponent<DG.Tweening.DOTweenAnimation>();
        open.animationType = DG.Tweening.DOTweenAnimationType.LocalMove;
        open.endValueV3 = new Vector3(0f, 6f, 12f); open.duration = 1f; open.autoPlay = false; open.autoKill = false;
        boss.Door.SetActive(true);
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
        var type = target.GetType();   // a private field may be declared by a base class
        while (type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public) == null) type = type.BaseType;
        type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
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
