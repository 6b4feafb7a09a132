// Stand-in for the Unity engine: Object (fake null, Instantiate, Destroy, FindObjectOfType).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId = 1;
        [NonSerialized] internal bool destroyed;
        [NonSerialized] internal int instanceId = nextId++;
        [NonSerialized] string objName = "";

        public virtual string name { get { return objName; } set { objName = value; } }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        // Fake null: a destroyed object compares equal to null.
        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
        public override int GetHashCode() { return instanceId; }

        // ---- Instantiate ----
        public static Object Instantiate(Object original) { return Clone(original, null, false); }
        public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent, false); }
        public static Object Instantiate(Object original, Transform parent, bool worldPositionStays) { return Clone(original, parent, worldPositionStays); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Clone(original, null, false, true, position, rotation);
        }
        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, false); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, false); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Clone(original, parent, worldPositionStays); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Clone(original, null, false, true, position, rotation);
        }

        static Object Clone(Object original, Transform parent, bool worldStays, bool place = false, Vector3 pos = default, Quaternion rot = default)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                // This is a shallow copy, so reference fields stay shared with the original; Unity
                // copies serialized data into a new object.
                var copy = (Object)original.MemberwiseClone();
                copy.instanceId = nextId++;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var go = CloneTree(srcGo, map);
            go.name = srcGo.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component src) CopyFields(src, (Component)pair.Value, map);
            foreach (var pair in map)
                if (pair.Value is Component c) c.OnCloned((Component)pair.Key);
            if (parent != null) go.transform.SetParentSilently(parent, worldStays);
            if (place) { go.transform.position = pos; go.transform.rotation = rot; }
            Engine.Register(go);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, false);
            go.tag = src.tag;
            go.layer = src.layer;
            go.activeSelfField = src.activeSelf;
            map[src] = go;
            foreach (var c in src.components)
            {
                Component nc;
                if (c is Transform) nc = go.transform;
                else
                {
                    nc = (Component)Activator.CreateInstance(c.GetType(), true);
                    nc.gameObject = go;
                    go.components.Add(nc);
                }
                map[c] = nc;
            }
            foreach (var child in src.transform.children)
            {
                var cg = CloneTree(child.gameObject, map);
                cg.transform.parentField = go.transform;
                go.transform.children.Add(cg.transform);
            }
            return go;
        }

        // Copies serialized state the way Unity does: public or [SerializeField] fields of game
        // types, all fields of engine types, except [NonSerialized]; references into the cloned
        // hierarchy are remapped to the clones.
        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            var engineAsm = typeof(Object).Assembly;
            for (var t = src.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    if (t.Assembly != engineAsm && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (t.Assembly != engineAsm && f.Name.Contains("k__BackingField")) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
                }
            }
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null || depth > 8) return v;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsPrimitive || v is string || t.IsEnum || v is Delegate) return v;
            // Engine data holders (UnityEvent, AnimationCurve) know how to copy themselves.
            if (v is ICloneable cl && t.Assembly == typeof(Object).Assembly) return cl.Clone();
            if (v is Array arr)
            {
                var na = (Array)arr.Clone();
                for (int i = 0; i < na.Length; i++) na.SetValue(CopyValue(arr.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var src = (IList)v;
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in src) nl.Add(CopyValue(e, map, depth + 1));
                return nl;
            }
            if (t.IsSerializable && !t.IsValueType && t.Assembly != typeof(object).Assembly)
            {
                var copy = RuntimeCloner.Clone(v);
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsInitOnly) f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
                return copy;
            }
            return v;
        }

        // ---- Destroy ----
        public static void Destroy(Object obj) { Engine.Destroy(obj); }
        public static void Destroy(Object obj, float t)
        {
            if (t <= 0) { Engine.Destroy(obj); return; }
            float at = Time.time + t;
            Engine.delayed.Add(new KeyValuePair<float, Object>(at, obj));
        }
        public static void DestroyImmediate(Object obj) { Engine.Destroy(obj); }
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { Engine.Destroy(obj); }
        /// <summary>
        /// This does nothing here; Unity moves the object's root into a scene that survives scene
        /// loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        // ---- Find ----
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type)
        {
            if (typeof(GameObject).IsAssignableFrom(type))
            {
                foreach (var g in Engine.objects) if (!g.destroyed && g.activeInHierarchy) return g;
                return null;
            }
            foreach (var c in Engine.components)
                if (!c.destroyed && type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy) return c;
            return null;
        }
    }

    static class RuntimeCloner
    {
        static readonly MethodInfo memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
        public static object Clone(object o) { return memberwise.Invoke(o, null); }
    }
}
