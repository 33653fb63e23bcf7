/*
 * Interrupts every listed Interrupt task in a single update and tells each one to end with Success
 * or Failure, depending on interruptSuccess.
 */
using System;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    [TaskDescription("Perform the actual interruption. This will immediately stop the specified tasks from running and will return success or failure depending on the value of interrupt success."), TaskIcon("{SkinColor}PerformInterruptionIcon.png"), HelpURL("http://www.opsive.com/assets/BehaviorDesigner/documentation.php?id=17")]
    public class PerformInterruption : Action
    {
        [Tooltip("The list of tasks to interrupt. Can be any number of tasks")]
        public Interrupt[] interruptTasks;
        [Tooltip("When we interrupt the task should we return a task status of success?")]
        public SharedBool interruptSuccess;

        public override TaskStatus OnUpdate()
        {
            // An empty array interrupts nothing. The task itself returns Success whatever the flag
            // is.
            for (int i = 0; i < interruptTasks.Length; ++i) {
                interruptTasks[i].DoInterrupt(interruptSuccess.Value ? TaskStatus.Success : TaskStatus.Failure);
            }

            return TaskStatus.Success;
        }
        public override void OnReset()
        {
            // After a reset the array is null, so tasks must be assigned before the task runs.
            interruptTasks = null;
            interruptSuccess = false;
        }
    }
}
