/*
 * Restarts a behavior tree by disabling and then re-enabling it. OnAwake finds the target tree
 * once, on the given GameObject or on the default one, and OnUpdate performs the restart.
 */
using System;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    [TaskDescription("Restarts a behavior tree, returns success after it has been restarted."), TaskIcon("{SkinColor}RestartBehaviorTreeIcon.png"), HelpURL("http://www.opsive.com/assets/BehaviorDesigner/documentation.php?id=66")]
    public class RestartBehaviorTree : Action
    {
        [Tooltip("The GameObject of the behavior tree that should be restarted. If null use the current behavior")]
        public SharedGameObject behaviorGameObject;
        [Tooltip("The group of the behavior tree that should be restarted")]
        public SharedInt group;

        private Behavior behavior;

        public override void OnAwake()
        {
            Behavior[] behaviors = GetDefaultGameObject(behaviorGameObject.Value).GetComponents<Behavior>();
            // A single Behavior component is used whatever its group. With several, the first one
            // whose Group matches group is chosen.
            if (behaviors.Length == 1) {
                behavior = behaviors[0];
            } else if (behaviors.Length > 1) {
                for (int i = 0; i < behaviors.Length; ++i) {
                    if (behaviors[i].Group == group.Value) {
                        behavior = behaviors[i];
                        break;
                    }
                }

                // There might not be a behavior with the specified group. Return the first tree found.
                if (behavior == null) {
                    behavior = behaviors[0];
                }
            }
        }

        public override TaskStatus OnUpdate()
        {
            // This happens when the GameObject has no Behavior component, or after OnReset has
            // cleared the cached reference.
            if (behavior == null) {
                return TaskStatus.Failure;
            }

            // Disabling first makes the tree start over instead of carrying on from where it was.
            behavior.DisableBehavior();
            behavior.EnableBehavior();

            return TaskStatus.Success;
        }

        public override void OnReset()
        {
            behavior = null;
        }
    }
}
