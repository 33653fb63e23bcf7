// Part of the Unity stand-in: Instantiate's copy of a hierarchy, as Unity's serializer does it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class CloneTool
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation, bool worldSpace)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null) return original.CloneAsset();

            var map = new Dictionary<Object, Object>();
            var copy = CopyHierarchy(srcGo, map);
            copy.name = srcGo.name + "(Clone)";
            // Unity serializes the original and deserializes the copy, calling the components' serialization callbacks.
            foreach (var key in map.Keys.ToArray()) if (key is ISerializationCallbackReceiver r) r.OnBeforeSerialize();
            foreach (var pair in map.ToArray())
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
            // Only the hierarchy's objects get these callbacks; Unity also calls them on
            // serializable plain classes nested in fields.
            foreach (var value in map.Values.ToArray()) if (value is ISerializationCallbackReceiver r) r.OnAfterDeserialize();

            var t = copy.transform;
            if (parent != null) t.SetParentSilently(parent);
            if (position.HasValue) { t.position = position.Value; t.rotation = rotation.Value; }
            else if (parent == null || worldSpace) { t.position = srcGo.transform.position; t.rotation = srcGo.transform.rotation; }
            if (copy.activeInHierarchy) Engine.ActiveChanged(copy, true);
            return map[original];
        }

        static GameObject CopyHierarchy(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, false) { tag = src.tag, layer = src.layer, isStatic = src.isStatic };
            go.m_ActiveSelf = src.m_ActiveSelf;
            var st = src.transform;
            var t = (Transform)Activator.CreateInstance(st.GetType(), true);
            go.SetTransform(t);
            CopyFields(st, t, null);
            t.m_Parent = null;
            t.m_Children.Clear();
            map[src] = go; map[st] = t;
            foreach (var c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.m_GameObject = go;
                go.m_Components.Add(nc);
                map[c] = nc;
            }
            foreach (var child in st.m_Children)
            {
                var cc = CopyHierarchy(child.gameObject, map);
                cc.transform.m_Parent = t;
                t.m_Children.Add(cc.transform);
            }
            return go;
        }

        // Stand-in components are copied whole; the game's scripts keep their serialized fields only.
        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            bool whole = from.GetType().Assembly == typeof(CloneTool).Assembly;
            for (var type = from.GetType(); type != typeof(Component) && type != typeof(Object) && type != null; type = type.BaseType)
            {
                bool stubType = type.Assembly == typeof(CloneTool).Assembly;
                foreach (var f in type.GetFields(Fields))
                {
                    if (f.IsInitOnly || f.IsLiteral) continue;
                    if (!stubType && !Serialized(f)) continue;
                    if (stubType && (f.Name == "m_GameObject")) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map, whole || stubType, 0));
                }
            }
        }
        // A fresh script's serialized fields as Unity's serializer leaves them: arrays, lists, strings and
        // serializable classes are never null.
        internal static void InitSerialized(object o, int depth = 0)
        {
            // Nesting stops after eight levels here (depths 0 to 7), where Unity's serializer goes
            // to a depth of ten.
            if (depth > 7 || o.GetType().Assembly == typeof(CloneTool).Assembly) return;
            for (var t = o.GetType(); t != null && t != typeof(object) && t.Assembly != typeof(CloneTool).Assembly; t = t.BaseType)
                foreach (var f in t.GetFields(Fields))
                {
                    if (f.IsInitOnly || f.IsLiteral || !Serialized(f) || f.GetValue(o) != null) continue;
                    var ft = f.FieldType;
                    object v = null;
                    if (ft == typeof(string)) v = "";
                    else if (ft.IsArray) v = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(ft);
                    else if (!ft.IsValueType && !typeof(Object).IsAssignableFrom(ft) && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                    {
                        v = Activator.CreateInstance(ft, true);
                        InitSerialized(v, depth + 1);
                    }
                    if (v != null) f.SetValue(o, v);
                }
        }

        static bool Serialized(FieldInfo f)
        {
            if (f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) return false;
            return IsSerializableType(f.FieldType);
        }
        static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            // An array or list whose elements are themselves arrays or lists counts as
            // serializable here, though Unity's serializer skips such nested collections.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.IsGenericType || t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsValueType) return t.Namespace == "UnityEngine" || t.IsSerializable;
            return t.IsSerializable;
        }
        static object CopyValue(object v, Dictionary<Object, Object> map, bool whole, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map != null && map.TryGetValue(o, out var mapped) ? mapped : o;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || depth > 7) return v;
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, whole, depth + 1), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) nl.Add(CopyValue(e, map, whole, depth + 1));
                return nl;
            }
            // A struct's references into the cloned hierarchy (a Selectable's Navigation targets) point to the copies too.
            if (t.IsValueType && map != null)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (typeof(Object).IsAssignableFrom(f.FieldType) && f.GetValue(v) is Object r && map.TryGetValue(r, out var copy)) f.SetValue(v, copy);
            if (whole && t.IsGenericType && v is ICollection)
            {
                try { return Activator.CreateInstance(t, v); } catch (MissingMethodException) { return v; }
            }
            if (whole || !t.IsSerializable || typeof(Delegate).IsAssignableFrom(t)) return v;
            if (t.IsValueType && t.Namespace == "UnityEngine") return v;
            object n;
            // Unity's serializer makes a serializable class without its constructor where it has no parameterless one.
            try { n = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); } catch { return v; }
            for (var bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                foreach (var f in bt.GetFields(Fields))
                    if (!f.IsInitOnly && !f.IsLiteral && Serialized(f)) f.SetValue(n, CopyValue(f.GetValue(v), map, false, depth + 1));
            return n;
        }
    }
}
