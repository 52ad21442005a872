// Stand-in for the Unity engine (UnityEngine): the player loop (lifecycle, coroutines, frames, scenes, Instantiate) and EngineHost, the stand-in's own host calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    // The stand-in's own host-facing API, not Unity's: register scenes and prefabs, run frames, press keys, pause, reset.
    public static class EngineHost
    {
        public const float FrameTime = 1f / 60f;

        public static void RegisterScene(int index, Action build) => Runtime.scenes[index] = build;
        public static void RegisterPrefab(string path, GameObject prefab)
        {
            Runtime.prefabs[path] = prefab;
            if (prefab != null && prefab.transform.root != PrefabRoot) prefab.transform.SetParent(PrefabRoot);
        }
        public static Transform PrefabRoot => Runtime.Holder().transform;
        public static void Step() => Runtime.Step();
        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / FrameTime - 1e-4);
            for (int i = 0; i < frames && !QuitRequested; i++) Runtime.Step();
        }
        public static void PressKey(KeyCode key) => Runtime.pendingKeys.Add(key);
        public static void SendApplicationPause(bool pause)
        {
            foreach (MonoBehaviour m in Runtime.monos.ToArray())
                if (!m.destroyed && m.awake && m.go.activeInHierarchy) Runtime.Send(m, "OnApplicationPause", pause);
        }
        public static bool QuitRequested { get; internal set; }
        public static void Reset() => Runtime.Reset();
    }

    internal static class Runtime
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> monos = new List<MonoBehaviour>();
        internal static readonly List<Animator> animators = new List<Animator>();
        internal static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static HashSet<KeyCode> keys = new HashSet<KeyCode>(), pendingKeys = new HashSet<KeyCode>();
        internal static bool inFrame, suspended;
        internal static int frame, pendingLoad = -1;
        internal static double time;
        internal static float deltaTime = EngineHost.FrameTime, unscaledDeltaTime = EngineHost.FrameTime, timeScale = 1f;
        static GameObject holder;

        internal static GameObject Holder()
        {
            if (holder == null) holder = new GameObject("PrefabRoot") { self = false, dontDestroy = true };
            return holder;
        }

        internal static void Attach(GameObject go, Component c)
        {
            c.go = go;
            go.components.Add(c);
            if (c is MonoBehaviour m) monos.Add(m);
            else if (c is Animator a) animators.Add(a);
        }

        // ---- lifecycle: script methods found by name (private ones too), cached per type ----
        internal static MethodInfo Method(Type type, string name, int maxArgs)
        {
            if (!methods.TryGetValue((type, name, maxArgs), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = Array.Find(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly),
                        m => m.Name == name && m.GetParameters().Length <= maxArgs && !m.IsGenericMethodDefinition);
                methods[(type, name, maxArgs)] = method;
            }
            return method;
        }

        internal static object Send(MonoBehaviour m, string name, params object[] args) => Call(m, Method(m.GetType(), name, args.Length), args);

        // Calls a script method as Unity does: an exception is logged and the frame goes on.
        internal static object Call(object target, MethodInfo method, params object[] args)
        {
            if (method == null) return null;
            try { return method.Invoke(target, method.GetParameters().Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
        }

        // Awake once, then OnEnable when enabled and still active.
        internal static void Wake(Component c)
        {
            if (c.destroyed) return;
            if (!c.awake)
            {
                c.awake = true;
                if (c is MonoBehaviour m) Send(m, "Awake");
            }
            if (c.destroyed || !c.go.activeInHierarchy || !(c is Behaviour b) || !b.mEnabled || b.enableCalled) return;
            b.enableCalled = true;
            if (b is MonoBehaviour mb) Send(mb, "OnEnable"); else b.EngineEnable();
        }

        internal static void Disable(Behaviour b)
        {
            if (!b.enableCalled) return;
            b.enableCalled = false;
            if (b is MonoBehaviour m) Send(m, "OnDisable"); else b.EngineDisable();
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (suspended) return;
            if (nowActive) WakeTree(go); else SleepTree(go);
        }

        // Object by object, depth first, components in the order added.
        static void WakeTree(GameObject go)
        {
            if (go.destroyed || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray()) if (go.activeInHierarchy) Wake(c);
            foreach (Transform child in go.transform.children.ToArray()) WakeTree(child.gameObject);
        }

        // OnDisable, and the coroutines stop.
        static void SleepTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c is Behaviour b) { Disable(b); if (b is MonoBehaviour m) StopCoroutines(m); }
            foreach (Transform child in go.transform.children.ToArray()) if (child.gameObject.self) SleepTree(child.gameObject);
        }

        // ---- Destroy: at the end of the frame, or at once outside a frame ----
        internal static void Destroy(Object obj)
        {
            if (obj == null) return;
            if (obj is Transform) Debug.LogError("Destroying the transform component is not allowed.");
            else if (!(obj is GameObject || obj is Component)) obj.destroyed = true;
            else if (!inFrame) DestroyNow(obj);
            else if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
        }

        static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is Component c) { DestroyComponent(c); c.go.components.Remove(c); return; }
            var go = (GameObject)obj;
            if (go.transform.mParent != null) go.transform.mParent.children.Remove(go.transform); else roots.Remove(go);
            DestroyTree(go);
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray()) DestroyComponent(c);
            foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
            go.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is Behaviour b) Disable(b);
            if (c is MonoBehaviour m) { StopCoroutines(m); if (m.awake) Send(m, "OnDestroy"); }
            c.destroyed = true;
        }

        static void FlushDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                Object[] list = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in list) DestroyNow(o);
            }
            monos.RemoveAll(m => m.destroyed);
            animators.RemoveAll(a => a.destroyed);
        }

        // ---- coroutines: run at once to the first yield; yield null -> next frame, WaitForSeconds -> scaled time ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (owner.destroyed || !owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Resume(co);
            return co;
        }

        static void Resume(Coroutine co)
        {
            try { co.done = !co.routine.MoveNext(); }
            catch (Exception e) { co.done = true; Debug.LogException(e); }
            if (co.done) return;
            object y = co.routine.Current;
            co.frame = frame;
            // Only WaitForSeconds and another Coroutine are waited for; any other yielded value
            // resumes on the next frame, where Unity gives WaitForEndOfFrame and custom yield
            // instructions their own timing.
            co.until = y is WaitForSeconds w ? time + w.seconds : 0;
            co.waitFor = y as Coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines) if (co.owner == (object)owner) co.done = true;
        }

        // ---- one frame: Start, Update, coroutines, Animators, LateUpdate, Destroys, LoadLevel ----
        static bool Live(Behaviour b) => !b.destroyed && b.awake && b.mEnabled && b.go.activeInHierarchy;

        /// <summary>
        /// No FixedUpdate or physics step runs in this stub's frame, unlike Unity's player loop.
        /// </summary>
        internal static void Step()
        {
            inFrame = true;
            frame++;
            // Every frame lasts exactly 1/60 s scaled by timeScale in this stub, while Unity
            // measures the real frame time.
            deltaTime = EngineHost.FrameTime * timeScale;
            unscaledDeltaTime = EngineHost.FrameTime;
            time += deltaTime;
            keys = pendingKeys;
            pendingKeys = new HashSet<KeyCode>();
            try
            {
                MonoBehaviour[] list = monos.ToArray();
                foreach (MonoBehaviour m in list)
                    if (!m.started && Live(m))
                    {
                        m.started = true;
                        if (Send(m, "Start") is IEnumerator e) m.StartCoroutine(e);
                    }
                foreach (MonoBehaviour m in list) if (m.started && Live(m)) Send(m, "Update");
                foreach (Coroutine co in coroutines.ToArray())
                {
                    if (co.done || co.frame >= frame || time + 1e-6 < co.until || (co.waitFor != null && !co.waitFor.done)) continue;
                    if (co.owner.destroyed || !co.owner.go.activeInHierarchy) co.done = true; else Resume(co);
                }
                coroutines.RemoveAll(co => co.done);
                foreach (Animator a in animators.ToArray()) if (Live(a)) a.Advance(deltaTime);
                foreach (MonoBehaviour m in list) if (m.started && Live(m)) Send(m, "LateUpdate");
                FlushDestroys();
                if (pendingLoad >= 0)
                {
                    int index = pendingLoad;
                    pendingLoad = -1;
                    Load(index);
                    FlushDestroys();
                }
            }
            finally
            {
                keys.Clear();
                inFrame = false;
            }
        }

        // ---- scenes: destroy all but DontDestroyOnLoad roots, build with waking suspended, then wake ----
        internal static void LoadLevel(int index)
        {
            if (inFrame) pendingLoad = index; else Load(index);
        }

        static void Load(int index)
        {
            if (!scenes.TryGetValue(index, out Action build)) { Debug.LogError("Scene " + index + " couldn't be loaded: it is not registered."); return; }
            foreach (GameObject go in roots.ToArray()) if (!go.dontDestroy) DestroyNow(go);
            pendingDestroy.RemoveAll(o => o.destroyed);
            suspended = true;
            try { build(); }
            finally { suspended = false; }
            foreach (GameObject go in roots.ToArray()) WakeTree(go);
        }

        // Drops everything without callbacks (tests).
        internal static void Reset()
        {
            foreach (GameObject go in roots) foreach (Transform t in go.GetComponentsInChildren<Transform>(true)) { t.gameObject.destroyed = true; t.gameObject.components.ForEach(c => c.destroyed = true); }
            roots.Clear(); monos.Clear(); animators.Clear(); coroutines.Clear(); pendingDestroy.Clear();
            scenes.Clear(); prefabs.Clear(); keys.Clear(); pendingKeys.Clear();
            Resources.ClearCache();
            PlayerPrefs.Forget();
            holder = null;
            inFrame = suspended = false;
            frame = 0; pendingLoad = -1;
            time = 0;
            deltaTime = unscaledDeltaTime = EngineHost.FrameTime;
            timeScale = 1f;
            EngineHost.QuitRequested = false;
        }

        // ---- Instantiate: the whole object; references into the original's hierarchy point into the clone ----
        internal static T Clone<T>(T original) where T : Object
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CloneTree(source, map);
            foreach (KeyValuePair<object, object> pair in map)
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            clone.name = source.name + "(Clone)";
            roots.Add(clone);
            if (!suspended) WakeTree(clone);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var clone = new GameObject(source.name, false) { self = source.self };
            Transform st = source.transform, ct = clone.transform;
            map[source] = clone;
            map[st] = ct;
            ct.localPosition = st.localPosition; ct.localScale = st.localScale; ct.rotation = st.rotation;
            ((RectTransform)ct).sizeDelta = ((RectTransform)st).sizeDelta;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                if (c is Behaviour b) ((Behaviour)copy).mEnabled = b.mEnabled;
                Attach(clone, copy);
                map[c] = copy;
            }
            foreach (Transform child in st.children)
            {
                Transform cc = CloneTree(child.gameObject, map).transform;
                cc.mParent = ct;
                ct.children.Add(cc);
            }
            return clone;
        }

        // What Unity serialises: public and [SerializeField] fields, base classes' too, not [NonSerialized]
        // (the engine's own components: all their fields but [NonSerialized] ones).
        static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (!engine && (f.IsInitOnly || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) || !Serializable(f.FieldType))) continue;
                    // Values that are not Unity objects, events, arrays or lists are copied by
                    // reference, so a class-typed field ends up shared by original and clone,
                    // where Unity's serialisation gives the clone its own copy.
                    f.SetValue(to, MapValue(f.GetValue(from), map));
                }
            }
        }

        static bool Serializable(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
            // Any class type passes here, with or without [Serializable], while Unity copies only
            // types it can serialise.
            return !t.IsInterface && t != typeof(object);
        }

        static object MapValue(object value, Dictionary<object, object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out object mapped) ? mapped : value;
            if (value is Events.UnityEventBase ev) return ev.CloneFor(map);
            if (value is Array array)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(MapValue(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(MapValue(item, map));
                return copy;
            }
            return value;
        }
    }
}
