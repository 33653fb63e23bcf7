/*
 * Gives every test a new temporary save folder and an engine reset with the game's statics
 * restored, and deletes the folder afterwards. GameStatics takes its snapshot no later than its
 * first use by reading every non-constant static field of each non-generic-definition type in
 * Rotator's assembly. Restore writes copies of those values back; readonly fields are refilled in
 * place instead, since their reference cannot be replaced.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace Game.Tests
{
    // Each test starts as a fresh run of the game: an empty scene, the game's static state as at start-up, and its
    // save folder in a new temporary directory.
    public abstract class SceneTest : IDisposable
    {
        protected readonly string DataPath;

        protected SceneTest()
        {
            // The "N" format gives the Guid as 32 hex digits, so each test's folder name is
            // unique.
            DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataPath);
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
            Engine.Reset();
            // Statics are restored before FirstScene.Register, so the registration runs against
            // start-up values.
            GameStatics.Restore();
            FirstScene.Register();
        }

        public void Dispose()
        {
            Engine.Reset();
            // An IOException while deleting the folder is swallowed, so cleanup never fails a
            // test.
            try { Directory.Delete(DataPath, true); } catch (IOException) { }
        }
    }

    // The game's static fields as they stand when the game starts (collections copied), put back before each test.
    static class GameStatics
    {
        const BindingFlags Flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly List<KeyValuePair<FieldInfo, object>> s_Start = Snapshot();

        static List<KeyValuePair<FieldInfo, object>> Snapshot()
        {
            var list = new List<KeyValuePair<FieldInfo, object>>();
            foreach (var type in typeof(Rotator).Assembly.GetTypes())
            {
                if (type.IsGenericTypeDefinition) continue;
                foreach (var f in type.GetFields(Flags))
                {
                    if (f.IsLiteral) continue;
                    object v;
                    // Fields whose read throws are skipped and left out of the snapshot.
                    try { v = f.GetValue(null); } catch (Exception) { continue; }
                    list.Add(new KeyValuePair<FieldInfo, object>(f, Copy(v)));
                }
            }
            return list;
        }

        static object Copy(object v)
        {
            // Arrays are shallow-cloned and non-generic or non-collection values are kept by
            // reference. Generic collections are rebuilt from themselves through a constructor
            // that takes the collection; if that constructor is missing, the original is shared.
            if (v == null || v is Array || !(v is ICollection) || !v.GetType().IsGenericType) return v is Array a ? a.Clone() : v;
            try { return Activator.CreateInstance(v.GetType(), v); } catch (MissingMethodException) { return v; }
        }

        public static void Restore()
        {
            foreach (var p in s_Start)
            {
                if (p.Key.IsInitOnly) { Refill(p.Key.GetValue(null), p.Value); continue; }
                // Fields that refuse SetValue keep whatever value they currently hold.
                try { p.Key.SetValue(null, Copy(p.Value)); } catch (FieldAccessException) { }
            }
        }

        static void Refill(object now, object start)
        {
            if (ReferenceEquals(now, start) || now == null || start == null) return;
            // Only as many elements as both arrays hold are copied back; an IList or IDictionary
            // is emptied and then refilled from the snapshot.
            if (now is Array a) Array.Copy((Array)start, a, Math.Min(a.Length, ((Array)start).Length));
            else if (now is IList l) { l.Clear(); foreach (var e in (IList)start) l.Add(e); }
            else if (now is IDictionary d) { d.Clear(); foreach (DictionaryEntry e in (IDictionary)start) d.Add(e.Key, e.Value); }
        }
    }
}
