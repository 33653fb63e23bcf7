// Stand-in for UnityEngine.Input (Unity engine): keys, buttons, axes and mouse that the host sets.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<string> s_Held = new HashSet<string>(), s_Down = new HashSet<string>(), s_Up = new HashSet<string>();
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        // Unity's default Input Manager: a button is held while one of its keys is.
        static readonly Dictionary<string, string[]> s_Buttons = new Dictionary<string, string[]>
        {
            { "Fire1", new[] { "LeftControl", "Mouse0" } }, { "Fire2", new[] { "LeftAlt", "Mouse1" } }, { "Fire3", new[] { "LeftShift", "Mouse2" } },
            { "Jump", new[] { "Space" } }, { "Submit", new[] { "Return", "KeypadEnter", "Space" } }, { "Cancel", new[] { "Escape" } },
        };

        static string Key(KeyCode k) { return k.ToString(); }
        static bool Any(HashSet<string> set, string button)
        {
            return set.Contains("button:" + button) || s_Buttons.TryGetValue(button, out var keys) && keys.Any(set.Contains);
        }

        // ---- host side ----
        public static void SetKey(KeyCode key, bool pressed) { Set(Key(key), pressed); }
        public static void SetButton(string button, bool pressed) { Set("button:" + button, pressed); }
        public static void SetMouseButton(int button, bool pressed) { SetKey(KeyCode.Mouse0 + button, pressed); }
        public static void SetAxis(string axis, float value) { s_Axes[axis] = value; }
        // A button of the project's own Input Manager settings, held while one of its keys is.
        public static void SetButtonKeys(string button, params KeyCode[] keys) { s_Buttons[button] = keys.Select(Key).ToArray(); }
        public static void SetMousePosition(Vector3 position) { mousePosition = position; }
        public static void TypeText(string text) { inputString += text; }
        static void Set(string id, bool pressed)
        {
            if (pressed) { if (s_Held.Add(id)) s_Down.Add(id); }
            else if (s_Held.Remove(id)) s_Up.Add(id);
        }
        internal static void EndFrame() { s_Down.Clear(); s_Up.Clear(); inputString = ""; }
        internal static void Reset() { s_Held.Clear(); s_Axes.Clear(); EndFrame(); mousePosition = Vector3.zero; }

        // ---- game side ----
        public static bool GetKey(KeyCode key) { return s_Held.Contains(Key(key)); }
        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(Key(key)); }
        public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(Key(key)); }
        public static bool GetKey(string name) { return GetKey(KeyFromName(name)); }
        public static bool GetKeyDown(string name) { return GetKeyDown(KeyFromName(name)); }
        public static bool GetKeyUp(string name) { return GetKeyUp(KeyFromName(name)); }
        static KeyCode KeyFromName(string name)
        {
            name = name.Replace(" ", "");
            if (name.Length == 1 && char.IsDigit(name[0])) return KeyCode.Alpha0 + (name[0] - '0');
            // A name that matches no KeyCode becomes KeyCode.None here, so the key reads as not
            // pressed, unlike Unity, which throws an ArgumentException for an unknown key name.
            return System.Enum.TryParse(name, true, out KeyCode k) ? k : KeyCode.None;
        }
        public static bool GetButton(string button) { return Any(s_Held, button); }
        public static bool GetButtonDown(string button) { return Any(s_Down, button); }
        public static bool GetButtonUp(string button) { return Any(s_Up, button); }
        public static float GetAxis(string axis)
        {
            if (s_Axes.TryGetValue(axis, out var v)) return v;
            // Keyboard axes jump straight to -1, 0 or 1 in this stub, unlike Unity's Input
            // Manager, which eases Horizontal and Vertical toward the target.
            if (axis == "Horizontal") return (GetKey(KeyCode.D) || GetKey(KeyCode.RightArrow) ? 1f : 0f) - (GetKey(KeyCode.A) || GetKey(KeyCode.LeftArrow) ? 1f : 0f);
            if (axis == "Vertical") return (GetKey(KeyCode.W) || GetKey(KeyCode.UpArrow) ? 1f : 0f) - (GetKey(KeyCode.S) || GetKey(KeyCode.DownArrow) ? 1f : 0f);
            // An unknown axis reads 0 here, unlike Unity, which throws for an axis that is not set
            // up.
            return 0f;
        }
        public static float GetAxisRaw(string axis) { var v = GetAxis(axis); return v > 0f ? Mathf.Ceil(v) : Mathf.Floor(v); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
        public static bool anyKey { get { return s_Held.Count > 0; } }
        public static bool anyKeyDown { get { return s_Down.Count > 0; } }
        public static Vector3 mousePosition { get; private set; }
        public static string inputString { get; private set; } = "";
        public static string[] GetJoystickNames() { return new string[0]; }
    }
}
