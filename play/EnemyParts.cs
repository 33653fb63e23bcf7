// Parts of the placed enemy families as their prefabs hold them, built by the host from the real classes: the cave
// harvester's lobbed spit (HarvesterProjectile) with its lob in tree and animator, the acid wretch's flying path
// (AcidWretch_Path) and its seek, and the Icarus grunt's corpse that bursts as the level starts (Enemy_Exploder).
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

    static SharedTransform Shared(SharedTransform v) { return new SharedTransform { Name = v.Name, IsShared = true }; }

    static void Set(object target, string field, object value)
    {
        var type = target.GetType();
        while (type.GetField(field, Fields) == null) type = type.BaseType;
        type.GetField(field, Fields).SetValue(target, value);
    }
}

