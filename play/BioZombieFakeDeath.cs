// The bio zombie's tree and the fake death of its animator, as its prefab holds them. A killing blow that it survives
// (BioZombie_Controller.DamageTaken) sets its transient bool performFakeDeath; the tree, reading it (CheckTransientBool),
// stops its seek and sets the animator's FakeDeath trigger: it lies (its clip's AE_FakeDeath groans), then gets up
// (AE_Wakeup), and the get-up clip's AE_ResetBool("performFakeDeath") lets it walk and fight again.
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime.Tasks.Unity.UnityAnimator;
using UnityEngine;
using UnityEditor.Animations;

public static class BioZombieFakeDeath
{
    public const float LieTime = 4f, GetUpTime = 1.5f;

    // Its tree: the fake death first; else wake (heard, or the player in sight within 10 m) -> the player as target ->
    // seek him to 2 m, stopped by a fake death -> the fake death, else its melee. Its animator (the melee enemy's swing)
    // gets the fake-death states, entered from any state.
    public static GameObject Build(GameObject go)
    {
        var controller = new SharedEnemyController { Value = go.GetComponent<Enemy_Controller>() };
        var hunt = new Sequence();
        hunt.AddChild(Wake(controller), 0);
        hunt.AddChild(new SetPlayerToTransform { TargetTransform = Target() }, 1);
        hunt.AddChild(new SeekTargetTransform { Controller = controller, TargetTransform = Target(), PathUpdateDistance = 50f, StoppingPointFromTargetDistance = 2f,
            SeekType = SeekType.RUN, UnreachableRandomPathing = false, StopOnConditional = Faking(controller) }, 2);
        var strike = new Selector();
        strike.AddChild(FakeDeath(controller), 0);
        strike.AddChild(new MeleeAttack { Controller = controller, PlayerTarget = Target() }, 1);
        hunt.AddChild(strike, 3);
        var root = new Selector();
        root.AddChild(FakeDeath(controller), 0);
        root.AddChild(hunt, 1);
        var bt = go.AddComponent<BehaviorTree>();
        bt.RestartWhenComplete = true;
        bt.SetVariable("Target", Target());
        bt.GetBehaviorSource().RootTask = root;

        var c = (AnimatorController)go.GetComponent<Animator>().runtimeAnimatorController;
        c.AddParameter("FakeDeath", AnimatorControllerParameterType.Trigger);
        var sm = c.layers[0].stateMachine;
        var lie = State(sm, "FakeDeath", LieTime, new AnimationEvent { functionName = "AE_FakeDeath", time = 0f });
        var up = State(sm, "GetUp", GetUpTime, new AnimationEvent { functionName = "AE_Wakeup", time = 0f },
            new AnimationEvent { functionName = "AE_ResetBool", stringParameter = "performFakeDeath", time = GetUpTime - 0.1f });
        sm.AddAnyStateTransition(lie).AddCondition(AnimatorConditionMode.If, 0f, "FakeDeath");
        Then(lie, up);
        Then(up, sm.defaultState);
        return go;
    }

    // The fake death: the flag set -> the trigger -> the animator takes it -> wait until it is up (out of the tagged states).
    static Task FakeDeath(SharedEnemyController controller)
    {
        var s = new Sequence();
        s.AddChild(Faking(controller), 0);
        s.AddChild(new SetTrigger { parameterName = (SharedString)"FakeDeath" }, 1);
        s.AddChild(new WaitForTriggerConsumed { Controller = controller, TriggerName = "FakeDeath" }, 2);
        s.AddChild(new WaitForTag { Controller = controller, TagName = "FakeDeath", WaitForAnyOtherTag = true }, 3);
        return s;
    }

    static Conditional Faking(SharedEnemyController controller)
    {
        return FirstScene.Set(new CheckTransientBool { Controller = controller }, "TransientName", "performFakeDeath");
    }

    static Selector Wake(SharedEnemyController controller)
    {
        var wake = new Selector();
        wake.AddChild(new HasAudioAggro { Controller = controller }, 0);
        wake.AddChild(new PlayerWithinSight { Controller = controller, MaxVisionDistance = 10f }, 1);
        return wake;
    }

    static SharedTransform Target() { return new SharedTransform { Name = "Target", IsShared = true }; }

    static AnimatorState State(AnimatorStateMachine sm, string name, float length, params AnimationEvent[] events)
    {
        var s = sm.AddState(name);
        s.tag = "FakeDeath";
        s.motion = new AnimationClip { name = name, length = length, events = events };
        return s;
    }

    static void Then(AnimatorState from, AnimatorState to)
    {
        var t = from.AddTransition(to);
        t.hasExitTime = true; t.exitTime = 1f;
    }
}
