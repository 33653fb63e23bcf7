using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

[TaskCategory("Basic Enemy/Brick")]
public class BrickAwake : Action
{
    public SharedEnemyController Controller;

    public SharedBool Awake;
    public SharedFloat SetAwakeTime;

    protected Brick_Controller brickController;

    // We don't actively wait for the animation to start; we just start it and quickly mark
    // the task as a completed task.
    protected bool cantWakeUp;

    public override void OnStart()
    {
        if (brickController == null && Controller.Value is Brick_Controller)
        {
            brickController = Controller.Value as Brick_Controller;
        }

        // This will fail if we're transitioning into idle.
        cantWakeUp = brickController != null && !brickController.TryWakeUp();
    }

    public override TaskStatus OnUpdate()
    {
        if (brickController == null)
        {
            Debug.LogError("Please Assign a controller");
            return TaskStatus.Failure;
        }

        if (cantWakeUp)
        {
            // Maybe we already died?
            Debug.LogWarning("Can't get into wake up state; is this correct?");
            return TaskStatus.Failure;
        }

        // Waits until we are in Idle for attacking.
        if (!brickController.IsIdling)
        {
            // Still playing the wake-up animation; Awake is written only after it finishes.
            return TaskStatus.Running;
        }

        brickController.SetAwakeState(Awake, SetAwakeTime.Value);
        return TaskStatus.Success;
    }
}
