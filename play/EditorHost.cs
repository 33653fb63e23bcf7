// The editor's part of the host: a scene opened by name in play or edit mode (-scene <name> [-edit]), the inspector's
// Add Component with its fields (add), and the inspector's view of an object (show).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class EditorHost
{
    // Opens a registered scene as the editor does: Play pressed, or in edit mode, where only [ExecuteInEditMode] scripts run.
    public static void Open(string scene, bool edit)
    {
        FirstScene.Register();
        Engine.EditMode = edit;
        SceneManager.LoadScene(scene);
        SceneManager.ProcessPendingLoads();
    }

    // add <object name> <component> [field=value ...]: a component of the game's code added to the named object, then its
    // inspector fields set (a tool's tick box, e.g. perform=true, or an object of the scene, e.g. target=Floor).
    public static void Add(string[] w)
    {
        int n = w.Length;
        while (n > 3 && w[n - 1].Contains("=")) n--;
        string name = string.Join(" ", w.Skip(1).Take(n - 2)), typeName = w[n - 1];
        var type = typeof(LevelNode1).Assembly.GetTypes().FirstOrDefault(t => t.Name == typeName && typeof(Component).IsAssignableFrom(t));
        var go = GameObject.Find(name);
        if (go == null || type == null) { Console.WriteLine(go == null ? "! no active object named " + name : "! no component " + typeName + " in the game's code"); return; }
        var c = go.AddComponent(type);
        foreach (var setting in w.Skip(n).Select(s => s.Split(new[] { '=' }, 2)))
        {
            var f = type.GetField(setting[0], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy);
            if (f == null) { Console.WriteLine("! " + typeName + " has no field " + setting[0]); continue; }
            f.SetValue(c, Value(f.FieldType, setting[1]));
        }
        Console.WriteLine("added " + type.Name + " to " + go.name);
    }

    // A value typed for a field: a number, flag, text or enum name, or for an object field an object of the scene by name,
    // as dragged into the inspector.
    static object Value(Type type, string text)
    {
        if (type == typeof(GameObject)) return GameObject.Find(text);
        if (typeof(Component).IsAssignableFrom(type)) { var go = GameObject.Find(text); return go != null ? go.GetComponent(type) : null; }
        if (type == typeof(LayerMask)) return (LayerMask)int.Parse(text, CultureInfo.InvariantCulture);   // a layer mask as its bits
        return type.IsEnum ? Enum.Parse(type, text, true) : Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    // show <object name>: its world position, rotation and facing, and its components' public values as the inspector lists them.
    public static void Show(string name)
    {
        var go = GameObject.Find(name);
        if (go == null) { Console.WriteLine("! no active object named " + name); return; }
        var t = go.transform;
        Console.WriteLine(go.name + ": position " + t.position + ", rotation " + t.eulerAngles + ", forward " + t.forward + (t.parent != null ? ", under " + t.parent.name : ""));
        foreach (var c in go.GetComponents<Component>().Where(c => !(c is Transform)))
        {
            var values = c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)
                .Where(f => f.FieldType.IsPrimitive || f.FieldType.IsEnum || f.FieldType == typeof(string))
                .Select(f => f.Name + "=" + f.GetValue(c));
            var text = c as UnityEngine.UI.Text;   // a text's words, as the inspector's Text box shows them
            var audio = c as AudioSource;   // and a sound's clip, volume and play state, a filter's cutoff
            Console.WriteLine("  " + c.GetType().Name + " " + string.Join(" ", values) + (text != null ? " text=" + text.text : "") + (audio != null ? " clip=" + (audio.clip != null ? audio.clip.name : "") + " volume=" + audio.volume.ToString("0.##", CultureInfo.InvariantCulture) + " playing=" + audio.isPlaying : "") + (c is AudioLowPassFilter ? " cutoffFrequency=" + ((AudioLowPassFilter)c).cutoffFrequency.ToString(CultureInfo.InvariantCulture) : "")
                + (c is Animator ? " clip=" + ((Animator)c).GetCurrentAnimatorClipInfo(0)[0].clip.name : ""));   // an animator's playing clip
        }
    }
}
