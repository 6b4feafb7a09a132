// Stand-in for the Unity engine: GameObject (components, active state, messages).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool activeSelfField = true;
        // A prefab asset (Host.CreatePrefab / RegisterPrefab): never active in the scene.
        [NonSerialized] internal bool isAsset;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public Transform transform { get; private set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        internal GameObject(string name, bool register)
        {
            this.name = name;
            transform = new RectTransform();
            transform.gameObject = this;
            components.Add(transform);
            if (register) Engine.Register(this);
        }

        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeSelfField; } }
        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !activeSelfField) return false;
                var p = transform.parentField;
                return p == null ? !isAsset : p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (destroyed || activeSelfField == value) return;
            activeSelfField = value;
            Engine.SyncTree(this);
        }

        public bool CompareTag(string t) { return tag == t; }

        // ---- components ----
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && GetComponent(req) == null && !req.IsAbstract) AddComponent(req);
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            Engine.components.Add(c);
            if (c is Animator a) Engine.animators.Add(a);
            Engine.Sync(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (!c.destroyed && c is T t) return t;
            return default(T);
        }
        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in components) if (!c.destroyed && c is T t) list.Add(t);
            return list.ToArray();
        }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return default(T);
            var own = GetComponent<T>();
            if (own != null) return own;
            foreach (var child in transform.children)
            {
                var r = child.gameObject.GetComponentInChildren<T>(includeInactive);
                if (r != null) return r;
            }
            return default(T);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }
        static void Collect<T>(GameObject g, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !g.activeInHierarchy) return;
            list.AddRange(g.GetComponents<T>());
            foreach (var child in g.transform.children) Collect(child.gameObject, includeInactive, list);
        }
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parentField)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                var r = t.gameObject.GetComponent<T>();
                if (r != null) return r;
            }
            return default(T);
        }

        // Calls a parameterless method of that name (any visibility) on every component here and below.
        public void BroadcastMessage(string methodName)
        {
            var targets = new List<Component>();
            CollectAll(this, targets);
            foreach (var c in targets)
                if (!c.destroyed && c.gameObject.activeInHierarchy) Engine.Send(c, methodName);
        }
        static void CollectAll(GameObject g, List<Component> list)
        {
            list.AddRange(g.components);
            foreach (var child in g.transform.children) CollectAll(child.gameObject, list);
        }

    }
}
