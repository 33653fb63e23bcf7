/*
 * Debugging task that writes its shared text to the Unity console, either as a normal message or
 * as an error depending on logError. It then succeeds in the same update.
 */
using System;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks
{
    [TaskDescription("Log is a simple task which will output the specified text and return success. It can be used for debugging."), TaskIcon("{SkinColor}LogIcon.png"), HelpURL("http://www.opsive.com/assets/BehaviorDesigner/documentation.php?id=16")]
    public class Log : Action
    {
        [Tooltip("Text to output to the log")]
        public SharedString text;
        [Tooltip("Is this text an error?")]
        public SharedBool logError;

        public override TaskStatus OnUpdate()
        {
            if (logError.Value)
            {
                UnityEngine.Debug.LogError(text);
            }
            else
            {
                UnityEngine.Debug.Log(text);
            }
            return TaskStatus.Success;
        }
        public override void OnReset()
        {
            // Restores the defaults: empty text, logged as a normal message.
            text = string.Empty;
            logError = false;
        }
    }
}
