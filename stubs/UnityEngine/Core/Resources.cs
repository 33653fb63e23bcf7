// Stand-in for UnityEngine.Resources (Unity engine): the project holds no assets, so Load answers null as Unity does for a missing one,
// unless the host gives a placeholder for the path (HostAssets).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        // What the host says a Resources path holds (placeholders built in code); every other path is missing.
        public static readonly Dictionary<string, Func<Object>> HostAssets = new Dictionary<string, Func<Object>>();
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            Func<Object> build;
            if (path == null || !HostAssets.TryGetValue(path, out build)) return null;
            var asset = build();
            return asset != null && systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
        }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object[] LoadAll(string path) { return new Object[0]; }
        public static Object[] LoadAll(string path, Type systemTypeInstance) { return new Object[0]; }
        public static T[] LoadAll<T>(string path) where T : Object { return new T[0]; }
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
        public static Object[] FindObjectsOfTypeAll(Type type) { return Engine.Find(type, true).ToArray(); }
        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return Engine.Find(typeof(T), true).Cast<T>().ToArray(); }
    }
}
