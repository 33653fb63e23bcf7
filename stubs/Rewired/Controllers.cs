// Stand-in for Rewired.Controller, Joystick, CalibrationMap, AxisCalibration, InputManager and the Rewired.Integration.UnityUI / Rewired.Data.Mapping components (Rewired): no joystick is ever connected.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public abstract class Controller
    {
        public int id { get; internal set; }
        public string name { get; internal set; }
        public ControllerType type { get; internal set; }
        public bool isConnected { get; internal set; }
    }

    public class Joystick : Controller
    {
        public int axisCount { get; internal set; }
        public CalibrationMap calibrationMap { get; internal set; }
    }

    public class CalibrationMap
    {
        readonly List<AxisCalibration> axes = new List<AxisCalibration>();

        internal CalibrationMap(int axisCount)
        {
            for (int i = 0; i < axisCount; i++) axes.Add(new AxisCalibration());
        }

        public AxisCalibration GetAxis(int index)
        {
            return index >= 0 && index < axes.Count ? axes[index] : null;
        }
    }

    public class AxisCalibration
    {
        public bool enabled = true;
        public AnimationCurve sensitivityCurve;
    }

    /// <summary>
    /// Empty here: in Rewired this component starts the input system, while this stub's ReInput
    /// builds itself on first use.
    /// </summary>
    public class InputManager : MonoBehaviour
    {
    }
}

namespace Rewired.Integration.UnityUI
{
    public class RewiredStandaloneInputModule : MonoBehaviour
    {
    }
}

namespace Rewired.Data.Mapping
{
    public class HardwareJoystickMap : ScriptableObject
    {
    }
}
