// Stand-in for Unity's Instantiate: deep-copies a GameObject hierarchy with its components' serialized
// fields (public or [SerializeField], not [NonSerialized]; engine components copy all their fields),
// remaps references that point inside the copied hierarchy, appends "(Clone)" and activates the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation, bool worldPositionStays)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType());
                CopyFields(original, copy, new Dictionary<object, object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component from, Component to)>();
            GameObject root = Build(source, map, pairs);
            root.name = source.name + "(Clone)";
            foreach (var (from, to) in pairs) CopyFields(from, to, map);
            Transform t = root.transform, st = source.transform;
            if (position.HasValue)
            {
                t.SetParent(parent, false);
                t.position = position.Value; t.rotation = rotation.Value;
            }
            else if (parent != null && worldPositionStays)
            {
                t.localPosition = st.position; t.localRotation = st.rotation; t.localScale = st.lossyScale;
                t.SetParent(parent, true);
            }
            else t.SetParent(parent, false);
            // Awake and OnEnable of the active copies, parents first.
            var all = new List<GameObject>();
            Collect(root, all);
            foreach (GameObject go in all)
                foreach (Component c in go.components.ToArray())
                    Engine.Added(c);
            return map[original] as Object;
        }

        static void Collect(GameObject go, List<GameObject> list) { list.Add(go); foreach (Transform c in go.transform.children) Collect(c.gameObject, list); }

        static GameObject Build(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.name, true) { layer = src.layer, tag = src.tag };
            if (!src.activeSelf) go.SetActiveRaw(false);
            map[src] = go;
            var tr = (Transform)Activator.CreateInstance(src.transform.GetType());
            tr.Attach(go);
            go.SetTransform(tr);
            map[src.transform] = tr;
            pairs.Add((src.transform, tr));
            foreach (Component c in src.components)
            {
                var copy = (Component)Activator.CreateInstance(c.GetType());
                copy.Attach(go);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in src.transform.children)
            {
                GameObject cg = Build(child.gameObject, map, pairs);
                cg.transform.parentTransform = tr;
                tr.children.Add(cg.transform);
            }
            return go;
        }

        static IEnumerable<FieldInfo> Fields(Type type, bool all)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (all) { yield return f; continue; }
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), false) || t.Assembly == typeof(Object).Assembly) yield return f;
                }
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in Fields(from.GetType(), false))
            {
                if (f.DeclaringType == typeof(Object) || f.DeclaringType == typeof(Component)) continue;
                f.SetValue(to, CopyValue(f.GetValue(from), map));
            }
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null) return null;
            Type t = value.GetType();
            if (value is Object o) return map.TryGetValue(o, out var m) ? m : o;
            // A delegate field is copied as the same delegate, still bound to the original's
            // target; Unity does not serialize delegates, so there the clone keeps its own value.
            if (t.IsPrimitive || t.IsEnum || value is string || value is Delegate) return value;
            if (t.IsArray)
            {
                var a = (Array)value;
                var copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value) list.Add(CopyValue(item, map));
                return list;
            }
            if (t.IsValueType || t.IsSerializable)
            {
                if (t.IsValueType && t.Assembly == typeof(Object).Assembly) return value;
                object copy = RuntimeHelpers.GetUninitializedObject(t);
                foreach (FieldInfo f in Fields(t, true)) f.SetValue(copy, CopyValue(f.GetValue(value), map));
                return copy;
            }
            // An object of a class that is neither a value type nor [Serializable] is shared with
            // the original here, while Unity does not serialize such fields and leaves the clone
            // with its own value.
            return value;
        }
    }
}
