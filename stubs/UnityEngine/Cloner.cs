// Stand-in for Unity: what Object.Instantiate does - copies a GameObject with its children and components and
// their serialized fields, pointing references inside the copy at the copy's own parts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, Vector3? position = null, Quaternion? rotation = null)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<Object, Object>();
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var pending = new List<GameObject>();
            var root = CopyTree(srcGo, map, pending);
            root.name = srcGo.name + "(Clone)";
            foreach (var kv in map.ToList())
                if (kv.Key is Component c && !(c is Transform)) CopyFields(c, kv.Value, map);
            var t = root.transform;
            var st = srcGo.transform;
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            if (parent != null) t.SetParent(parent, false);
            if (position.HasValue) t.position = position.Value;
            if (rotation.HasValue) t.rotation = rotation.Value;
            // The copy comes alive as a whole, as Unity does it: Awake/OnEnable once every field is set.
            foreach (var g in pending) g.isAsset = false;
            foreach (var g in pending)
                foreach (var c in g.components.ToList()) EngineDriver.Added(c);
            return original is GameObject ? root : map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map, List<GameObject> pending)
        {
            var go = new GameObject(src.name, true) { tag = src.tag, layer = src.layer };
            pending.Add(go);
            if (!src.activeSelf) go.SetActive(false);
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var c in src.components.Where(c => !(c is Transform) && !c.destroyed))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = go;
                go.components.Add(copy);
                if (c is Behaviour b) ((Behaviour)copy).SetEnabledSilently(b.enabled);
                map[c] = copy;
            }
            foreach (Transform child in src.transform)
            {
                var cg = CopyTree(child.gameObject, map, pending);
                var ct = cg.transform;
                ct.SetParent(go.transform, false);
                ct.localPosition = child.localPosition; ct.localRotation = child.localRotation; ct.localScale = child.localScale;
            }
            return go;
        }

        static IEnumerable<FieldInfo> SerializedFields(Type t)
        {
            for (; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || f.IsDefined(typeof(CompilerGeneratedAttribute))) continue;
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField)) || t.Namespace == "UnityEngine" || IsStandIn(t)) yield return f;
                }
        }

        // The stand-ins keep their state in plain fields; Unity keeps it in its native side and copies it too.
        static bool IsStandIn(Type t) { return t.Assembly == typeof(Object).Assembly; }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(src.GetType()))
            {
                if (f.DeclaringType == typeof(Component) || f.DeclaringType == typeof(MonoBehaviour)) continue;
                f.SetValue(dst, CloneValue(f.GetValue(src), map, 0));
            }
        }

        static object CloneValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null || depth > 8) return v;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
            if (v is Array a)
            {
                var r = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(CloneValue(a.GetValue(i), map, depth + 1), i);
                return r;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var l = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)v) l.Add(CloneValue(e, map, depth + 1));
                return l;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                var r = Activator.CreateInstance(t, true);
                foreach (var f in SerializedFields(t)) f.SetValue(r, CloneValue(f.GetValue(v), map, depth + 1));
                return r;
            }
            return v;
        }
    }

    public partial class Behaviour
    {
        internal void SetEnabledSilently(bool value) { isEnabledField = value; }
    }
}
