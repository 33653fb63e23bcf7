/*
 * Task that reports Running on every update, so it never finishes by itself and ends only when
 * interrupted or aborted from outside.
 */
using System;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    [TaskDescription("Returns a TaskStatus of running. Will only stop when interrupted or a conditional abort is triggered."), TaskIcon("{SkinColor}IdleIcon.png"), HelpURL("http://www.opsive.com/assets/BehaviorDesigner/documentation.php?id=112")]
    public class Idle : Action
    {
        public override TaskStatus OnUpdate()
        {
            return TaskStatus.Running;
        }
    }
}
