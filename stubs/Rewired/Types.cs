// Stand-in for the Rewired enums and small data types: ControllerType, ControllerElementType, Pole, AxisRange, ModifierKeyFlags, ElementAssignment, InputAction, InputActionSourceData, ControllerStatusChangedEventArgs.
using System;

namespace Rewired
{
    public enum ControllerType { Keyboard, Mouse, Joystick, Custom }

    public enum ControllerElementType { Axis, Button }

    public enum Pole { Positive, Negative }

    public enum AxisRange { Full, Positive, Negative }

    [Flags]
    public enum ModifierKeyFlags { None = 0, LeftControl = 1, LeftAlt = 2, LeftShift = 4 }

    public struct ElementAssignment
    {
        public int elementIdentifierId;
        public AxisRange axisRange;
        public int actionId;
        public Pole axisContribution;
        internal bool hasRange;

        public ElementAssignment(int elementIdentifierId, int actionId, Pole axisContribution)
        {
            this.elementIdentifierId = elementIdentifierId; this.actionId = actionId; this.axisContribution = axisContribution;
            axisRange = AxisRange.Full; hasRange = false;
        }

        public ElementAssignment(int elementIdentifierId, AxisRange axisRange, int actionId, Pole axisContribution)
        {
            this.elementIdentifierId = elementIdentifierId; this.actionId = actionId; this.axisContribution = axisContribution;
            this.axisRange = axisRange; hasRange = true;
        }
    }

    public class InputAction
    {
        public int id { get; private set; }
        public string name { get; private set; }

        public InputAction(int id, string name) { this.id = id; this.name = name; }
    }

    public struct InputActionSourceData
    {
        public ControllerType controllerType { get; internal set; }
        /// <summary>
        /// Null for the Unity Input fallback in Player.GetCurrentInputSources, a kind of source
        /// that Rewired does not have.
        /// </summary>
        public ActionElementMap actionElementMap { get; internal set; }
    }

    public class ControllerStatusChangedEventArgs : EventArgs
    {
        public string name { get; private set; }
        public int controllerId { get; private set; }
        public ControllerType controllerType { get; private set; }

        public ControllerStatusChangedEventArgs(string name, int controllerId, ControllerType controllerType)
        {
            this.name = name; this.controllerId = controllerId; this.controllerType = controllerType;
        }
    }
}
