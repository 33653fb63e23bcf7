/*
 * Reads Rewired input for the first player. It reports whether an action is currently coming from
 * a joystick, and scales a stick value up more the longer it is held one way.
 */
using Rewired;
using UnityEngine;

public class JoystickUtilities
{

    public static bool IsActionFromJoystick(string action)
    {
        // True when any current input source of the action is a joystick.
        var player = ReInput.players.Players[0];
        var inputSources = player.GetCurrentInputSources(action);
        foreach (var inputActionSourceData in inputSources)
        {
            if (inputActionSourceData.controllerType == ControllerType.Joystick)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// This state is static and shared, so EaseJoystickValue suits one axis sampled once per frame.
    /// </summary>
    protected static float prevInput;

    protected static float turnTime = 0;
    public static float EaseJoystickValue(float input)
    {
        // Inputs under 0.3 or a change of direction reset the ramp.
        if(Mathf.Abs(input) < 0.3f || Mathf.Sign(input) != Mathf.Sign(prevInput))
        {
            turnTime = 0.0f;
        }
        else
        {
            turnTime += Time.deltaTime;
        }
        prevInput = input;

        // The ramp is added in the direction of the input, so it raises the size
        // of the result either way.
        float output = (input + Mathf.Sign(input) * Mathf.Clamp(turnTime - 0.1f, 0.0f, 0.6f)) * 3.0f;
        return output;
    }
}
