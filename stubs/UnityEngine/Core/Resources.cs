// Stand-in for UnityEngine.Resources (Unity engine): the project holds no assets, so Load answers null as Unity does for a missing one.
using System;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path) { return null; }
        public static Object Load(string path, Type systemTypeInstance) { return null; }
        public static T Load<T>(string path) where T : Object { return null; }
        public static Object[] LoadAll(string path) { return new Object[0]; }
        public static Object[] LoadAll(string path, Type systemTypeInstance) { return new Object[0]; }
        public static T[] LoadAll<T>(string path) where T : Object { return new T[0]; }
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
        public static Object[] FindObjectsOfTypeAll(Type type) { return Engine.Find(type, true).ToArray(); }
        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return Engine.Find(typeof(T), true).Cast<T>().ToArray(); }
    }
}
