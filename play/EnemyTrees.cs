// The behaviour trees and animators of the zones' wall enemies, as their prefabs hold them, built from the tasks src holds
// for them: the acid wretch (wake -> leave its perch -> lob acid at the player) and the carrier (wake -> drop off its wall
// or ceiling -> seek the player -> its melee).
using System.Linq;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using UnityEditor.Animations;

public static class EnemyTrees
{
    // The acid wretch: heard, or the player in sight within 30 m, it drops from its perch (AcidWretchWakeUp), flies to him (EnemyParts.WretchSeek) and lobs at him
    // every 1 to 2 s; its animator's butt attack fires the lob (FireOffLobAttack) and ends the attack (EndAttack).
    public static GameObject AcidWretch(GameObject go)
    {
        var controller = new SharedEnemyController { Value = go.GetComponent<Enemy_Controller>() };
        var root = new Sequence();
        root.AddChild(Wake(controller, 30f), 0);
        root.AddChild(new AcidWretchWakeUp { Controller = controller }, 1);
        root.AddChild(EnemyParts.WretchSeek(go, controller), 2);
        root.AddChild(new AcidWretchRangedAttack { Controller = controller, MinTimer = 1f, MaxTimer = 2f }, 3);
        Tree(go, root);
        var anim = EnemyPrefabs.AttackAnimator("ButtAttack", AnimatorControllerParameterType.Bool, "ButtAttack", 1f, "FireOffLobAttack", 0.3f);
        var clip = (AnimationClip)anim.layers[0].stateMachine.states[1].state.motion;
        clip.events = clip.events.Concat(new[] { new AnimationEvent { functionName = "EndAttack", time = 0.8f } }).ToArray();
        go.GetComponent<Animator>().runtimeAnimatorController = anim;
        return go;
    }

    // The carrier: heard, or the player in sight within 15 m, it falls off its wall (FallOff), takes the player as target,
    // seeks him to 3 m (its strike reaches 3.5) and strikes (CarrierMelee). Its animator: on the wall (idle) -> falling (AE_FallOff lets it drop)
    // -> landing (AE_FinishedLanding) -> idle -> walking when its seek starts -> its strike, whose hit (OnMeleeHit) lands
    // half-way, back to idle.
    public static GameObject Carrier(GameObject go)
    {
        var controller = new SharedEnemyController { Value = go.GetComponent<Enemy_Controller>() };
        var target = new SharedTransform { Name = "Target", IsShared = true };
        var root = new Sequence();
        root.AddChild(Wake(controller, 15f), 0);
        root.AddChild(new FallOff { Controller = controller, GroundDistanceToStartLandingAnim = 0.3f }, 1);
        root.AddChild(new SetPlayerToTransform { TargetTransform = new SharedTransform { Name = "Target", IsShared = true } }, 2);
        root.AddChild(new SeekTargetTransform { Controller = controller, TargetTransform = new SharedTransform { Name = "Target", IsShared = true }, PathUpdateDistance = 50f,
            StoppingPointFromTargetDistance = 3f, SeekType = SeekType.WALK, UnreachableRandomPathing = false }, 3);
        root.AddChild(new CarrierMelee { Controller = controller }, 4);
        Tree(go, root).SetVariable("Target", target);

        var c = new AnimatorController();
        c.AddLayer("Base Layer");
        foreach (var p in new[] { "IdleWall", "IdleCeiling", "Fall", "Idle", "Walk", "Attack", "Leap" }) c.AddParameter(p, AnimatorControllerParameterType.Bool);
        var sm = c.layers[0].stateMachine;
        var perch = State(sm, "Perch", "Idle", 1f);
        var fall = State(sm, "Fall", "", 1f, new AnimationEvent { functionName = "AE_FallOff", time = 0f });
        var land = State(sm, "Land", "", 0.5f, new AnimationEvent { functionName = "AE_FinishedLanding", time = 0.45f });
        var idle = State(sm, "Idle", "Idle", 1f);
        var walk = State(sm, "Walk", "", 1f);
        var attack = State(sm, "Attack", "", 1f, new AnimationEvent { functionName = "OnMeleeHit", time = 0.5f });
        sm.defaultState = perch;
        perch.AddTransition(fall).AddCondition(AnimatorConditionMode.If, 0f, "Fall");
        fall.AddTransition(land).AddCondition(AnimatorConditionMode.IfNot, 0f, "Fall");
        var landed = land.AddTransition(idle);
        landed.hasExitTime = true; landed.exitTime = 1f;
        idle.AddTransition(walk).AddCondition(AnimatorConditionMode.If, 0f, "Walk");
        idle.AddTransition(attack).AddCondition(AnimatorConditionMode.If, 0f, "Attack");
        walk.AddTransition(attack).AddCondition(AnimatorConditionMode.If, 0f, "Attack");
        attack.AddTransition(idle).AddCondition(AnimatorConditionMode.IfNot, 0f, "Attack");
        go.GetComponent<Animator>().runtimeAnimatorController = c;
        var e = go.GetComponent<Enemy_Controller>();
        e.SeekAnimatorTriggerNames = new[] { "Walk", "Walk", "Walk" };
        e.SeekSpeeds = new[] { 0.12f, 0.2f, 0.2f };   // its seek's speed is its motor's acceleration (Carrier_Controller.OnStartSeek)
        return go;
    }

    // Woken when heard, or when the player stands in sight within the given distance.
    static Selector Wake(SharedEnemyController controller, float sight)
    {
        var wake = new Selector();
        wake.AddChild(new HasAudioAggro { Controller = controller }, 0);
        wake.AddChild(new PlayerWithinSight { Controller = controller, MaxVisionDistance = sight }, 1);
        return wake;
    }

    static BehaviorTree Tree(GameObject go, Task root)
    {
        var bt = go.AddComponent<BehaviorTree>();
        bt.RestartWhenComplete = true;
        bt.GetBehaviorSource().RootTask = root;
        return bt;
    }

    static AnimatorState State(AnimatorStateMachine sm, string name, string tag, float length, params AnimationEvent[] events)
    {
        var s = sm.AddState(name);
        s.tag = tag;
        s.motion = new AnimationClip { name = name, length = length, events = events };
        return s;
    }
}
