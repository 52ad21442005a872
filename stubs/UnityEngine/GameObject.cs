// Stand-in for the Unity engine (UnityEngine): GameObject, Component, Behaviour, MonoBehaviour and the coroutine yield types.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool self = true, dontDestroy;
        /// <summary>
        /// Every object gets a RectTransform here, whereas Unity gives a plain Transform and a
        /// RectTransform only to UI objects.
        /// </summary>
        readonly Transform mTransform = new RectTransform();

        public GameObject(string name) : this(name, true) { }
        internal GameObject(string name, bool root)
        {
            this.name = name;
            Runtime.Attach(this, mTransform);
            mTransform.awake = true;
            if (root) Runtime.roots.Add(this);
        }

        public Transform transform => mTransform;
        public GameObject gameObject => this;
        public bool activeSelf => self;
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = mTransform; t != null; t = t.mParent) if (!t.gameObject.self) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (self == value || destroyed) return;
            bool was = activeInHierarchy;
            self = value;
            if (was != activeInHierarchy) Runtime.ActiveChanged(this, !was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return mTransform;
            var c = (Component)Activator.CreateInstance(type, true);
            Runtime.Attach(this, c);
            if (!Runtime.suspended && activeInHierarchy) Runtime.Wake(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.Find(c => !c.destroyed && type.IsInstanceOfType(c));
        public T[] GetComponents<T>() => Collect<T>(false, true);
        // Self first, then the children depth first; inactive objects only when includeInactive.
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Collect<T>(includeInactive, false);

        T[] Collect<T>(bool includeInactive, bool selfOnly)
        {
            var list = new List<T>();
            var stack = new Stack<GameObject>();
            stack.Push(this);
            while (stack.Count > 0)
            {
                GameObject go = stack.Pop();
                if (!selfOnly && !includeInactive && !go.activeInHierarchy) continue;
                foreach (Component c in go.components) if (!c.destroyed && c is T t) list.Add(t);
                if (!selfOnly) for (int i = go.transform.children.Count - 1; i >= 0; i--) stack.Push(go.transform.children[i].gameObject);
            }
            return list.ToArray();
        }

        // The first active object of that name (depth first, roots in creation order).
        public static GameObject Find(string name)
        {
            foreach (GameObject root in Runtime.roots.ToArray())
                foreach (Transform t in root.GetComponentsInChildren<Transform>())
                    if (t.name == name) return t.gameObject;
            // A name holding '/' is compared whole here, whereas Unity's GameObject.Find reads it
            // as a path through the hierarchy.
            return null;
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject go;
        [NonSerialized] internal bool awake;

        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public override string name { get => go.name; set => go.name = value; }
        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);

        // How built-in components react when they get enabled or disabled.
        internal virtual void EngineEnable() { }
        internal virtual void EngineDisable() { }
    }

    public class Behaviour : Component
    {
        [NonSerialized] internal bool mEnabled = true, enableCalled;

        public bool enabled
        {
            get => mEnabled;
            set
            {
                if (mEnabled == value) return;
                mEnabled = value;
                if (!awake || destroyed || Runtime.suspended || !go.activeInHierarchy) return;
                if (value) Runtime.Wake(this); else Runtime.Disable(this);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) => Runtime.StartCoroutine(this, routine);
        public void StopAllCoroutines() => Runtime.StopCoroutines(this);
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal int frame;
        internal double until;
        internal Coroutine waitFor;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
}
