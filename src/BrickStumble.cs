using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

[TaskCategory("Basic Enemy/Brick")]
public class BrickStumble : Action
{
    public SharedEnemyController Controller;

    protected Brick_Controller brickController;

    // We don't actively wait for the animation to start; we just start it and quickly mark
    // the task as a completed task.
    protected bool cantStumble;

    protected bool startedStumble;
    
    public override void OnStart()
    {
        if (brickController == null && Controller.Value is Brick_Controller)
        {
            brickController = Controller.Value as Brick_Controller;
        }

        if (brickController == null)
        {
            return;
        }

        // This will fail if we're transitioning into idle.
        cantStumble = !brickController.TryStumble();

        // Enter "Tired" state according to prefab
        brickController.myAnimator.SetBool("Seek", false);

        // Turn off movement so the animation max blend applies.
        brickController.MoveVector = Vector2.zero;

        startedStumble = false;
    }

    public override TaskStatus OnUpdate()
    {
        if (brickController == null)
        {
            Debug.Log("Please Assign a controller");
            return TaskStatus.Failure;
        }

        if (cantStumble)
        {
            Debug.LogWarning("Was not able to start a stumble; is this correct?");
            return TaskStatus.Failure;
        }

        AnimatorStateInfo curState = brickController.myAnimator.GetCurrentAnimatorStateInfo(0);

        if (!startedStumble)
        {
            // Exact state name, not a tag; renaming the animator state would leave this task
            // running forever.
            if (curState.IsName("Stumble"))
            {
                startedStumble = true;
            }
            // Until Stumble is entered, IsIdling may still report the idle state that came before,
            // so it is not checked yet.
            return TaskStatus.Running;
        }

        // Is there a case where we're transitioning instead? In that case would be fine
        // if we were still in the parent's state, so finish this task off; go back to whatever
        // the default flow is at the moment.
        if (!brickController.IsIdling)
        {
            return TaskStatus.Running;
        }

        // Idling, and also ready for wake up.
        return TaskStatus.Success;
    }
}
