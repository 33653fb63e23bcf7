using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    [TaskDescription("The until failure task will keep executing its child task until the child task returns failure.")]
    [HelpURL("http://www.opsive.com/assets/BehaviorDesigner/documentation.php?id=41")]
    [TaskIcon("{SkinColor}UntilFailureIcon.png")]
    public class UntilFailure : Decorator
    {
        // Store the execution status so CanExecute can determine if the child should execute again.
        private TaskStatus executionStatus = TaskStatus.Inactive;

        // Keep executing as long as the child hasn't run yet or last returned success.
        public override bool CanExecute()
        {
            // Running is not listed here, so the child is only started again after it returns
            // Success.
            return executionStatus == TaskStatus.Success || executionStatus == TaskStatus.Inactive;
        }

        // Store the execution status for CanExecute.
        public override void OnChildExecuted(TaskStatus childStatus)
        {
            executionStatus = childStatus;
        }

        // Reset the status.
        public override void OnEnd()
        {
            // Back to Inactive so the next activation runs the child at least once.
            executionStatus = TaskStatus.Inactive;
        }
    }
}
