// Parts of the placed enemy families as their prefabs hold them, built by the host from the real classes: the cave
// harvester's lobbed spit (HarvesterProjectile) with its lob in tree and animator, the acid wretch's flying path
// (AcidWretch_Path) and its seek, the Icarus grunt's corpse that bursts as the level starts (Enemy_Exploder) and the
// complex's walking scientist (ScientistController, ScientistPather, ScientistAnimTrigger).
using System.Linq;
using System.Reflection;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using UnityEditor.Animations;
using UnityEngine.SceneManagement;

public static class EnemyParts
{
    const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    // The harvester: woken, it lobs its spit at the player (its lob state's throw frame calls AE_OnRangedAttack), then
    // seeks him and swings (its melee bool held); then again. Its spit is the harvester's ranged attack 0.
    public static BehaviorTree HarvesterTree(GameObject go)
    {
        var h = go.GetComponent<Harvester_Controller>();
        var emitter = new GameObject("Mouth").transform;
        emitter.SetParent(go.transform, false);
        emitter.localPosition = new Vector3(0, 1.2f, 0.6f);
        h.RangedAttacks = new[] { new RangedAttackData { AnimatorTriggerName = "Lob", ProjectileEmitter = emitter, AngleLimit = 45f, ProjectilePrefab = Spit() } };
        var anim = EnemyPrefabs.AttackAnimator("Melee", AnimatorControllerParameterType.Bool, "MeleeAttack0", 1f, "AE_OnMeleeAttack", 0.5f);
        anim.AddParameter("Lob", AnimatorControllerParameterType.Trigger);
        var sm = anim.layers[0].stateMachine;
        var idle = sm.defaultState;
        var lob = sm.AddState("Lob");
        lob.tag = "RangedAttack0";
        lob.motion = new AnimationClip { name = "Lob", length = 0.8f, events = new[] { new AnimationEvent { functionName = "AE_OnRangedAttack", time = 0.3f, intParameter = 0 } } };
        idle.AddTransition(lob).AddCondition(AnimatorConditionMode.If, 0f, "Lob");
        var back = lob.AddTransition(idle);
        back.hasExitTime = true; back.exitTime = 1f;
        go.GetComponent<Animator>().runtimeAnimatorController = anim;
        return EnemyPrefabs.Tree(go, 10f, (controller, target) => new Task[]
        {
            new RangeAttack { Controller = controller, PlayerTarget = Shared(target), NumberOfAttacks = 1 },
            new SeekTargetTransform { Controller = controller, TargetTransform = Shared(target), PathUpdateDistance = 50f, StoppingPointFromTargetDistance = 2f, SeekType = SeekType.RUN, UnreachableRandomPathing = false },
            new MeleeAttack { Controller = controller, PlayerTarget = Shared(target) },
        });
    }

    // The harvester's spit: a small lobbed ball that bursts on the level's geometry or the player, whom it hurts.
    static GameObject Spit() => LevelRooms.Prefab("HarvesterSpit", g =>
    {
        g.transform.localScale = Vector3.one * 0.3f;
        var p = g.AddComponent<HarvesterProjectile>();
        var model = new GameObject("Model").transform;
        model.SetParent(g.transform, false);
        Set(p, "ModelTransformToSpin", model);
        Set(p, "LayersToHit", (LayerMask)(1 | 1 << LayerNumber.Player));
        Set(p, "LayersToDamage", (LayerMask)(1 << LayerNumber.Player));
        Set(p, "DestructionFX", PlayerRig.Placeholder("HarvesterSpitSplash", 0));
    });

    // The acid wretch flies its path a little above its body's pivot (AcidWretch_Path in place of the plain path) and,
    // awake, seeks the player to 8 m, hovering 5 to 8 m above him, before each lob.
    public static Task WretchSeek(GameObject go, SharedEnemyController controller)
    {
        Object.DestroyImmediate(go.GetComponent<Enemy_Path>());
        go.AddComponent<AcidWretch_Path>().verticalOffset = 0.2f;
        return new AcidWretchSeek { Controller = controller, SafeDistanceFromPlayer = 8f };
    }

    // An Icarus level's start room holds a grunt already dead by its right wall (as the room's own object, laid once the
    // level is done, so no spawn draw or share-out counts him): his exploder kills him on his first frame and bursts his
    // head (and, one time in two, each other part) with a barrel's blast; the speed run's kill count leaves him out.
    public static void Register()
    {
        foreach (var room in new[] { "Hall", "Long Hall" }) LevelRooms.Furnish(room, Scientists);
        var game = SceneManager.SceneBuilders[FirstScene.Game];
        SceneManager.SceneBuilders[FirstScene.Game] = () =>
        {
            game();
            var manager = Object.FindObjectOfType<LevelGenManager>();
            manager.DoneGenerating += () =>
            {
                var start = manager.CurrentGeoGenerator != null ? manager.CurrentGeoGenerator.CurrentlyPlacedNodes.FirstOrDefault(n => n != null && n.name.StartsWith("Start")) : null;
                if (LevelGenManager.CurrentLevel > 3 || start == null || start.transform.Find("MitchCorpse") != null) return;
                var mitch = LevelContents.Mitch();
                mitch.SetActive(false);   // copied asleep, as a prefab is
                var corpse = Object.Instantiate(mitch, start.transform);
                mitch.SetActive(true);
                corpse.name = "MitchCorpse";
                corpse.transform.localPosition = new Vector3(start.GetComponent<BoxCollider>().size.x / 2f - 1.5f, 0f, 0f);
                var exploder = corpse.AddComponent<Enemy_Exploder>();
                exploder.forceKill = true;
                exploder.explosionRadius = 3f; exploder.explosionForce = 500f; exploder.explosionUpModifier = 1f;
                corpse.SetActive(true);
            };
        };
    }

    // A complex level's halls hold a scientist's walk, held by a SECTR spawner as the rooms' grunts are (armed as the
    // level is done, let out when the player in the room sees its marker): its ScientistController lets out, 2 s on, the
    // scientist, who walks (ScientistPather on his DOTweenPath, started and stopped by his animation's events) along the
    // room's far wall with his clipboard; half-way, by its ScientistAnimTrigger, he stops, drops it and hurries on.
    static void Scientists(LevelNode1 room)
    {
        int level = LevelGenManager.CurrentLevel;
        if (LevelGenManager.TheLevelGenManager == null || level < 10 || level > 12 || room.transform.Find("ScientistSpawner") != null) return;
        var size = room.GetComponent<BoxCollider>().size;
        Vector3 from = new Vector3(-size.x / 2 + 1f, 0f, size.z / 2 - 1f), to = new Vector3(size.x / 2 - 1f, 0f, size.z / 2 - 1f);
        var controller = new GameObject("ScientistController");
        controller.transform.SetParent(room.transform, false);
        var scientist = new GameObject("ScientistWalker");
        scientist.SetActive(false);
        scientist.transform.SetParent(controller.transform, false);
        scientist.transform.localPosition = from;
        new GameObject("Clipboard").transform.SetParent(scientist.transform, false);
        var anim = scientist.AddComponent<Animator>();
        anim.runtimeAnimatorController = ScientistAnimator();
        var path = scientist.AddComponent<DG.Tweening.DOTweenPath>();
        path.wps = new System.Collections.Generic.List<Vector3> { from, to };
        path.isLocal = true; path.duration = 8f; path.easeType = DG.Tweening.Ease.Linear; path.autoKill = false;
        var pather = scientist.AddComponent<ScientistPather>();
        pather.myAnimator = anim;
        pather.ObjectToDrop = scientist.transform.Find("Clipboard").gameObject;
        var mark = new GameObject("ScientistAnimTrigger");
        mark.transform.SetParent(controller.transform, false);
        mark.transform.localPosition = (from + to) / 2f;
        var trigger = mark.AddComponent<ScientistAnimTrigger>();
        trigger.AnimatorToTrigger = anim; trigger.TriggerName = "Stop"; trigger.Distance = 0.5f;
        var sc = controller.AddComponent<ScientistController>();
        Set(sc, "ScientistsMove", new System.Collections.Generic.List<Animator> { anim });
        Set(sc, "times", new System.Collections.Generic.List<float> { 2f });
        controller.SetActive(false);   // its clock starts when the spawner lets it out
        var spawner = new GameObject("ScientistSpawner");
        spawner.transform.SetParent(room.transform, false);
        spawner.AddComponent<MeshRenderer>();   // its marker, which the culling camera watches
        spawner.AddComponent<SectrSpawner>().toControl = controller;
    }

    // The walking scientist's animator: walking (its step starts the path, AE_Move) until "Stop" plays the stop, whose
    // events halt the path (AE_MoveStop), drop what he holds (AE_Drop) and set the new pace (AE_MoveNewSpeed 2); then he walks on.
    static AnimatorController ScientistAnimator()
    {
        var c = new AnimatorController();
        c.AddLayer("Base Layer");
        c.AddParameter("Stop", AnimatorControllerParameterType.Trigger);
        c.AddParameter("Start", AnimatorControllerParameterType.Trigger);
        var sm = c.layers[0].stateMachine;
        var walk = sm.AddState("Walk");
        walk.motion = new AnimationClip { name = "Walk", length = 1f, wrapMode = WrapMode.Loop, events = new[] { new AnimationEvent { functionName = "AE_Move", time = 0.05f } } };
        var stop = sm.AddState("Stop");
        stop.motion = new AnimationClip { name = "Stop", length = 1.5f, events = new[] { new AnimationEvent { functionName = "AE_MoveStop", time = 0.01f },
            new AnimationEvent { functionName = "AE_Drop", time = 0.7f }, new AnimationEvent { functionName = "AE_MoveNewSpeed", time = 1.4f, floatParameter = 2f } } };
        walk.AddTransition(stop).AddCondition(AnimatorConditionMode.If, 0f, "Stop");
        stop.AddTransition(walk).AddCondition(AnimatorConditionMode.If, 0f, "Start");
        var on = stop.AddTransition(walk);
        on.hasExitTime = true; on.exitTime = 1f;
        return c;
    }

    static SharedTransform Shared(SharedTransform v) { return new SharedTransform { Name = v.Name, IsShared = true }; }

    static void Set(object target, string field, object value)
    {
        var type = target.GetType();
        while (type.GetField(field, Fields) == null) type = type.BaseType;
        type.GetField(field, Fields).SetValue(target, value);
    }
}

