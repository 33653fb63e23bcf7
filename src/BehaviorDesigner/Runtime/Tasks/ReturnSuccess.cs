using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    /// <summary>
    /// Failure is turned into success, Running passes through unchanged, and CanExecute stops the
    /// child once it has finished.
    /// </summary>
    [TaskDescription("The return success task will always return success except when the child task is running.")]
    [TaskIcon("{SkinColor}ReturnSuccessIcon.png")]
    [HelpURL("http://www.opsive.com/assets/BehaviorDesigner/documentation.php?id=39")]
    public class ReturnSuccess : Decorator
    {
        // Store the execution status so CanExecute can determine if the child should execute again.
        private TaskStatus executionStatus = TaskStatus.Inactive;

        // The child can execute if it hasn't run yet or is still running.
        public override bool CanExecute()
        {
            return executionStatus == TaskStatus.Inactive || executionStatus == TaskStatus.Running;
        }

        // Store the execution status for CanExecute.
        public override void OnChildExecuted(TaskStatus childStatus)
        {
            // Any status other than Inactive or Running makes CanExecute false, so the child runs
            // once per activation.
            executionStatus = childStatus;
        }

        // Return success if the child has finished.
        // Return running if the child task is running.
        public override TaskStatus Decorate(TaskStatus status)
        {
            if (status == TaskStatus.Failure) {
                return TaskStatus.Success;
            }
            return status;
        }

        // Reset the status.
        public override void OnEnd()
        {
            // Without this reset the decorator would never run its child again after the first
            // finish.
            executionStatus = TaskStatus.Inactive;
        }
    }
}
