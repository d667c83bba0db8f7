// Stand-in for the Unity engine (UnityEngine): objects, game objects, components, the frame loop.
// Not Unity: a small host so the app's scripts run in a console. Only what the scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string _name = "";
        public virtual string name { get { return _name; } set { _name = value; } }
        internal bool destroyed;

        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = ReferenceEquals(a, null) || a.destroyed, bn = ReferenceEquals(b, null) || b.destroyed;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object u ? this == u : (o == null && !this); }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static Object FindObjectOfType(Type type)
        {
            foreach (var go in GameObject.all.ToArray())
                if (go.activeInHierarchy)
                    foreach (var c in go.components)
                        if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static void Destroy(Object obj)
        {
            // Destroy acts at once in this stub, so the object reads as null on the next line;
            // Unity defers the destruction to the end of the current frame.
            if (!obj) return;
            // A Transform passed here is silently ignored; Unity logs an error instead.
            if (obj is GameObject go) go.DestroyTree();
            else if (obj is Component c && !(c is Transform)) c.gameObject.RemoveComponent(c);
        }

        // Clones a GameObject tree as a prefab would be instantiated: fields pointing inside the
        // tree are pointed at the clones, buttons' persistent listeners too.
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject src = original is GameObject g ? g : ((Component)(Object)original).gameObject;
            var map = new Dictionary<object, object>();
            GameObject copy = CloneTree(src, parent, map);
            foreach (var pair in map.ToArray())
                if (pair.Key is Component oc && !(oc is Transform)) CopyFields(oc, (Component)pair.Value, map);
            copy.ActivateIfNeeded();
            return (T)(original is GameObject ? (object)copy : map[original]);
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            // The clone keeps the original's name here; Unity's Instantiate appends "(Clone)" to
            // the root's name.
            var go = new GameObject(src.name, false);
            go.self = src.self;
            map[src] = go;
            map[src.transform] = go.transform;
            ((RectTransform)go.transform).rect = ((RectTransform)src.transform).rect;
            if (parent != null) go.transform.SetParent(parent);
            foreach (var c in src.components)
                if (!(c is Transform)) map[c] = go.AddComponentRaw(c.GetType());
            foreach (var child in src.transform.children.ToArray()) CloneTree(child.gameObject, go.transform, map);
            return go;
        }

        internal static object Remap(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (map.TryGetValue(v, out var m)) return m;
            if (v is Events.UnityEventBase ev) return ev.CloneRemapped(map);
            return v;
        }

        static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            for (var t = from.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null)
                        f.SetValue(to, Remap(f.GetValue(from), map));
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool self = true;
        public Transform transform { get; }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted here; Unity throws when a tag that is not defined is set.
        /// </summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        internal GameObject(string name, bool register)
        {
            this.name = name;
            // Every game object gets a RectTransform in this stub; Unity gives a plain Transform
            // unless a RectTransform is asked for.
            transform = new RectTransform();
            transform.Attach(this);
            components.Add(transform);
            all.Add(this);
        }

        public bool activeSelf { get { return self; } }
        public bool activeInHierarchy
        {
            get { return !destroyed && self && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (self == value) return;
            bool was = activeInHierarchy;
            self = value;
            bool now = activeInHierarchy;
            if (!was && now) ActivateIfNeeded();
            else if (was && !now) Deactivated();
        }

        internal void ActivateIfNeeded()
        {
            if (!activeInHierarchy) return;
            foreach (var c in components.ToArray()) if (c is MonoBehaviour mb) mb.Activated();
            foreach (var ch in transform.children.ToArray()) ch.gameObject.ActivateIfNeeded();
        }

        void Deactivated()
        {
            foreach (var c in components.ToArray()) if (c is MonoBehaviour mb) mb.Deactivated();
            foreach (var ch in transform.children.ToArray()) if (ch.gameObject.self) ch.gameObject.Deactivated();
        }

        internal void DestroyTree()
        {
            foreach (var ch in transform.children.ToArray()) ch.gameObject.DestroyTree();
            if (activeInHierarchy) Deactivated();
            foreach (var c in components.ToArray()) if (c is MonoBehaviour mb) mb.Destroyed();
            destroyed = true;
            all.Remove(this);
            transform.SetParent(null);
        }

        internal void RemoveComponent(Component c)
        {
            if (c is MonoBehaviour mb) { if (activeInHierarchy) mb.Deactivated(); mb.Destroyed(); }
            components.Remove(c);
            c.destroyed = true;
        }

        internal Component AddComponentRaw(Type t)
        {
            var c = (Component)Activator.CreateInstance(t);
            c.Attach(this);
            components.Add(c);
            return c;
        }

        public Component AddComponent(Type t)
        {
            var c = AddComponentRaw(t);
            if (c is MonoBehaviour mb && activeInHierarchy) mb.Activated();
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component GetComponent(Type t) { return components.FirstOrDefault(t.IsInstanceOfType); }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public T GetComponentInChildren<T>()
        {
            // Inactive objects are searched too in this stub; Unity's GetComponentInChildren skips
            // components on inactive game objects by default.
            var c = GetComponent<T>();
            if (c != null) return c;
            foreach (var ch in transform.children) { c = ch.gameObject.GetComponentInChildren<T>(); if (c != null) return c; }
            return default(T);
        }

        public void SendMessage(string methodName)
        {
            bool found = false;
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour mb && Player.HasMessage(mb, methodName)) { found = true; Player.Call(mb, methodName); }
            if (!found) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // Finds an active object by name, or by a path of names separated by '/'.
        public static GameObject Find(string name)
        {
            var parts = name.Trim('/').Split('/');
            foreach (var go in all.ToArray())
            {
                if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                var t = go.transform; bool ok = true;
                for (int i = parts.Length - 2; i >= 0 && ok; i--) { t = t.parent; ok = t != null && t.name == parts[i]; }
                if (ok && (!name.StartsWith("/") || t.parent == null)) return go;
            }
            return null;
        }
    }

    public class Component : Object
    {
        GameObject go;
        internal virtual void Attach(GameObject g) { go = g; }
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }
        public override string name { get { return go.name; } set { go.name = value; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public Component GetComponent(Type t) { return go.GetComponent(t); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public void SendMessage(string methodName) { go.SendMessage(methodName); }
    }

    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform _parent;
        public Transform parent { get { return _parent; } set { SetParent(value); } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int i) { return children[i]; }
        public void SetParent(Transform p) { SetParent(p, true); }
        /// <summary>
        /// Reparenting sends no OnEnable or OnDisable here, even when it changes activeInHierarchy;
        /// Unity sends them.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (_parent != null) _parent.children.Remove(this);
            _parent = p;
            if (p != null) p.children.Add(this);
        }
        public Transform Find(string path)
        {
            Transform t = this;
            foreach (var n in path.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == n);
                if (t == null) return null;
            }
            return t;
        }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
    }

    public class RectTransform : Transform
    {
        public Rect rect;
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour mb && gameObject != null && gameObject.activeInHierarchy)
                { if (value) mb.Activated(); else mb.Disabled(); }
            }
        }
        public bool isActiveAndEnabled { get { return _enabled && gameObject.activeInHierarchy; } }
    }
}
