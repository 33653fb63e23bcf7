// Stand-in for Rewired.ControllerMap and ActionElementMap (Rewired): a player's bindings of actions to keyboard keys and mouse elements, kept in memory and editable.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Rewired
{
    public class ActionElementMap
    {
        static int nextId;

        public int id { get; private set; }
        public int actionId { get; private set; }
        public int elementIdentifierId { get; private set; }
        public ControllerElementType elementType { get; private set; }
        public AxisRange axisRange { get; private set; }
        public Pole axisContribution { get; private set; }
        public bool invert { get; private set; }
        public KeyCode keyCode { get; private set; }
        public ModifierKeyFlags modifierKeyFlags { get; private set; }
        public ControllerMap controllerMap { get; internal set; }

        internal ActionElementMap(int actionId, int elementId, ControllerElementType type, AxisRange range, Pole pole, bool invert, KeyCode key, ModifierKeyFlags mods)
        {
            id = nextId++;
            this.actionId = actionId; elementIdentifierId = elementId; elementType = type; axisRange = range;
            axisContribution = pole; this.invert = invert; keyCode = key; modifierKeyFlags = mods;
        }

        public string elementIdentifierName
        {
            get
            {
                ControllerType t = controllerMap != null ? controllerMap.controllerType : ControllerType.Keyboard;
                if (t == ControllerType.Keyboard) return KeyName(keyCode);
                // Controllers other than keyboard and mouse get a generic "Axis n" or "Button n"
                // name here, whereas Rewired names their elements from its hardware definitions.
                if (t != ControllerType.Mouse) return (elementType == ControllerElementType.Axis ? "Axis " : "Button ") + elementIdentifierId;
                string n;
                switch (elementIdentifierId)
                {
                    case 0: n = "Mouse Horizontal"; break;
                    case 1: n = "Mouse Vertical"; break;
                    case 2: n = "Mouse Wheel"; break;
                    case 3: return "Left Mouse Button";
                    case 4: return "Right Mouse Button";
                    default: return "Mouse Button " + (elementIdentifierId - 3);
                }
                return axisRange == AxisRange.Positive ? n + " +" : axisRange == AxisRange.Negative ? n + " -" : n;
            }
        }

        static string KeyName(KeyCode k)
        {
            string s = k.ToString();
            if (k == KeyCode.Print) return "Print Screen";
            if (s.StartsWith("Alpha") && s.Length == 6) return s.Substring(5);
            var b = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (i > 0 && (char.IsUpper(c) || (char.IsDigit(c) && !char.IsDigit(s[i - 1])))) b.Append(' ');
                b.Append(c);
            }
            return b.ToString();
        }

        // The element's value now: 0..1 for a button, the signed axis value for an axis, before the pole is applied.
        internal float Value()
        {
            ControllerType t = controllerMap.controllerType;
            float v = 0f;
            // modifierKeyFlags is never checked here, so a key bound with modifiers reads as
            // pressed on the key alone, unlike Rewired, which also requires the modifier keys to
            // be held.
            if (t == ControllerType.Keyboard) v = Input.GetKey(keyCode) ? 1f : 0f;
            else if (t == ControllerType.Mouse)
            {
                if (elementIdentifierId >= 3) v = Input.GetMouseButton(elementIdentifierId - 3) ? 1f : 0f;
                else
                {
                    v = Input.GetAxis(elementIdentifierId == 0 ? "Mouse X" : elementIdentifierId == 1 ? "Mouse Y" : "Mouse ScrollWheel");
                    if (axisRange == AxisRange.Positive) v = Mathf.Max(v, 0f);
                    else if (axisRange == AxisRange.Negative) v = -Mathf.Min(v, 0f);
                }
            }
            return invert ? -v : v;
        }

        internal string Serialize()
        {
            return string.Join(",", actionId, elementIdentifierId, (int)elementType, (int)axisRange, (int)axisContribution, invert ? 1 : 0, (int)keyCode, (int)modifierKeyFlags);
        }
    }

    public class ControllerMap
    {
        static int nextId;
        readonly List<ActionElementMap> maps = new List<ActionElementMap>();

        public int id { get; private set; }
        public int categoryId { get; private set; }
        public int layoutId { get; private set; }
        public ControllerType controllerType { get; private set; }
        public int controllerId { get; private set; }
        public bool enabled = true;

        internal ControllerMap(ControllerType type, int controllerId, int categoryId, int layoutId)
        {
            id = nextId++;
            controllerType = type; this.controllerId = controllerId; this.categoryId = categoryId; this.layoutId = layoutId;
        }

        internal IList<ActionElementMap> AllMaps { get { return maps; } }

        public ActionElementMap[] GetElementMapsWithAction(int actionId)
        {
            return maps.FindAll(m => m.actionId == actionId).ToArray();
        }

        public bool DeleteElementMap(int elementMapId)
        {
            return maps.RemoveAll(m => m.id == elementMapId) > 0;
        }

        internal bool Add(ActionElementMap m)
        {
            m.controllerMap = this;
            maps.Add(m);
            return true;
        }

        public bool CreateElementMap(ElementAssignment assignment)
        {
            bool axis = controllerType == ControllerType.Mouse && assignment.elementIdentifierId < 3;
            return Add(new ActionElementMap(assignment.actionId, assignment.elementIdentifierId,
                axis ? ControllerElementType.Axis : ControllerElementType.Button, assignment.hasRange ? assignment.axisRange : AxisRange.Full,
                assignment.axisContribution, false, controllerType == ControllerType.Keyboard ? (KeyCode)assignment.elementIdentifierId : KeyCode.None, ModifierKeyFlags.None));
        }

        public bool CreateElementMap(int actionId, Pole axisContribution, int elementIdentifierId, ControllerElementType elementType, AxisRange axisRange, bool invert)
        {
            return Add(new ActionElementMap(actionId, elementIdentifierId, elementType, axisRange, axisContribution, invert,
                controllerType == ControllerType.Keyboard ? (KeyCode)elementIdentifierId : KeyCode.None, ModifierKeyFlags.None));
        }

        public bool CreateElementMap(int actionId, Pole axisContribution, KeyCode keyCode, ModifierKeyFlags modifierKeyFlags)
        {
            if (controllerType != ControllerType.Keyboard) return false;
            return Add(new ActionElementMap(actionId, (int)keyCode, ControllerElementType.Button, AxisRange.Full, axisContribution, false, keyCode, modifierKeyFlags));
        }

        internal string Serialize()
        {
            var parts = new List<string>();
            foreach (var m in maps) parts.Add(m.Serialize());
            return string.Join(";", parts);
        }

        /// <summary>
        /// The saved text is this stub's own comma-and-semicolon format rather than Rewired's XML
        /// or JSON maps; the map is cleared first, and entries without eight integer fields are
        /// dropped with no error, so bad data leaves the map empty or partial.
        /// </summary>
        internal void Deserialize(string data)
        {
            maps.Clear();
            foreach (string part in data.Split(';'))
            {
                string[] f = part.Split(',');
                if (f.Length != 8) continue;
                int[] n = new int[8];
                bool ok = true;
                for (int i = 0; i < 8; i++) ok &= int.TryParse(f[i], out n[i]);
                if (!ok) continue;
                Add(new ActionElementMap(n[0], n[1], (ControllerElementType)n[2], (AxisRange)n[3], (Pole)n[4], n[5] != 0, (KeyCode)n[6], (ModifierKeyFlags)n[7]));
            }
        }
    }
}
