// Stand-in for the Unity engine (UnityEngine): Animator and StateMachineBehaviour, run on the stand-in's own controller model (no .controller assets here).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace UnityEngine
{
    // Layers of named states; the first state added to a layer is its default. AddState is the stand-in's own.
    public class RuntimeAnimatorController : Object
    {
        internal readonly List<List<AnimatorState>> layers = new List<List<AnimatorState>>();

        public AnimatorState AddState(int layer, string name, float length = 1f, bool loop = false)
        {
            while (layers.Count <= layer) layers.Add(new List<AnimatorState>());
            var state = new AnimatorState { hash = Animator.StringToHash(name), length = length, loop = loop };
            layers[layer].Add(state);
            return state;
        }
    }

    // A state and what entering and playing it does (the stand-in's own builder API). Transitions are instant.
    public class AnimatorState
    {
        internal int hash;
        internal float length;
        internal bool loop;
        internal readonly List<(float time, string function, object argument)> events = new List<(float, string, object)>();
        internal readonly List<(GameObject obj, bool active)> shows = new List<(GameObject, bool)>();
        internal readonly List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        internal readonly List<(int kind, int param, bool value, AnimatorState to)> transitions = new List<(int, int, bool, AnimatorState)>(); // kind: 0 trigger, 1 bool, 2 end

        public AnimatorState Event(float time, string function, object argument = null)
        {
            events.Add((time, function, argument));
            events.Sort((a, b) => a.time.CompareTo(b.time));
            return this;
        }
        public AnimatorState Show(GameObject obj, bool active = true) { shows.Add((obj, active)); return this; }
        public AnimatorState Behaviour(StateMachineBehaviour behaviour) { behaviours.Add(behaviour); return this; }
        public AnimatorState OnTrigger(string trigger, AnimatorState to) => On(0, Animator.StringToHash(trigger), true, to);
        public AnimatorState OnBool(string parameter, bool value, AnimatorState to) => On(1, Animator.StringToHash(parameter), value, to);
        public AnimatorState OnEnd(AnimatorState to) => On(2, 0, true, to);
        AnimatorState On(int kind, int param, bool value, AnimatorState to) { transitions.Add((kind, param, value, to)); return this; }
    }

    public struct AnimatorStateInfo
    {
        /// <summary>
        /// Only the short name hash is filled in this stub; Unity's struct also carries normalized
        /// time, length, full path hash and more.
        /// </summary>
        public int shortNameHash { get; internal set; }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        /// <summary>
        /// Only OnStateEnter exists and is called in this stub; Unity's StateMachineBehaviour also
        /// has exit, update and other callbacks.
        /// </summary>
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        RuntimeAnimatorController mController;
        [NonSerialized] AnimatorState[] mStates;
        [NonSerialized] float[] mTimes;
        [NonSerialized] readonly HashSet<int> mTriggers = new HashSet<int>();
        [NonSerialized] readonly Dictionary<int, bool> mBools = new Dictionary<int, bool>();

        public RuntimeAnimatorController runtimeAnimatorController { get => mController; set { mController = value; Rebind(); } }

        // FNV-1a of the UTF-8 text: stable across runs.
        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? "")) h = (h ^ b) * 16777619;
            return (int)h;
        }

        // A trigger stays set until a transition consumes it.
        public void SetTrigger(string name) => mTriggers.Add(StringToHash(name));
        public void SetTrigger(int id) => mTriggers.Add(id);
        /// <summary>
        /// An unknown parameter is stored silently in this stub, where Unity warns that the
        /// parameter does not exist.
        /// </summary>
        public void SetBool(string name, bool value) => mBools[StringToHash(name)] = value;
        public bool GetBool(int id) => mBools.TryGetValue(id, out bool v) && v;

        // Clears the parameters; each layer enters its default state again at the next evaluation.
        public void Rebind() { mTriggers.Clear(); mBools.Clear(); mStates = null; }

        // Unity resets an Animator whose object is deactivated.
        internal override void EngineDisable() => Rebind();

        public void Update(float deltaTime) => Advance(deltaTime);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            List<List<AnimatorState>> layers = mController?.layers;
            if (layers == null || layerIndex >= layers.Count || layers[layerIndex].Count == 0) return new AnimatorStateInfo();
            return Info(mStates == null ? layers[layerIndex][0] : mStates[layerIndex]);
        }

        static AnimatorStateInfo Info(AnimatorState s) => new AnimatorStateInfo { shortNameHash = s.hash };

        bool Current(int l, AnimatorState s) => mStates != null && mStates[l] == s;

        internal void Advance(float dt)
        {
            if (mController == null) return;
            if (mStates == null)
            {
                int n = mController.layers.Count;
                mStates = new AnimatorState[n];
                mTimes = new float[n];
                for (int l = 0; l < n && mStates != null; l++) if (mController.layers[l].Count > 0) Enter(l, mController.layers[l][0]);
            }
            for (int l = 0; mStates != null && l < mStates.Length; l++)
            {
                Transitions(l);
                AnimatorState s = mStates?[l];
                if (s == null || dt <= 0) continue;
                float from = mTimes[l], to = from + dt;
                // A looping state fires its events again each loop, those at time 0 included.
                while (s.loop && s.length > 0 && to >= s.length)
                {
                    mTimes[l] = s.length;
                    if (!Fire(l, s, from, s.length)) break;
                    to -= s.length;
                    mTimes[l] = 0;
                    if (!Fire(l, s, -1, 0)) break;
                    from = 0;
                }
                if (!Current(l, s)) continue;
                mTimes[l] = to;
                if (Fire(l, s, from, to)) Transitions(l);
            }
        }

        void Transitions(int l)
        {
            for (int guard = 0; guard < 16 && mStates?[l] != null; guard++)
            {
                AnimatorState s = mStates[l], next = null;
                foreach (var t in s.transitions)
                    if (t.kind == 0 ? mTriggers.Remove(t.param) : t.kind == 1 ? GetBool(t.param) == t.value : !s.loop && mTimes[l] >= s.length) { next = t.to; break; }
                if (next == null) return;
                Enter(l, next);
            }
        }

        // Entering applies Show, calls the behaviours' OnStateEnter and fires the events at time 0.
        void Enter(int l, AnimatorState s)
        {
            mStates[l] = s;
            mTimes[l] = 0;
            foreach (var show in s.shows) if (show.obj != null) show.obj.SetActive(show.active);
            foreach (StateMachineBehaviour b in s.behaviours)
            {
                try { b.OnStateEnter(this, Info(s), l); }
                catch (Exception e) { Debug.LogException(e); }
                if (!Current(l, s)) return;
            }
            Fire(l, s, -1, 0);
        }

        // Fires the events with from < time <= to; false when the state changed meanwhile.
        bool Fire(int l, AnimatorState s, float from, float to)
        {
            foreach (var e in s.events.ToArray())
            {
                if (e.time <= from || e.time > to) continue;
                SendEvent(e.function, e.argument);
                if (!Current(l, s)) return false;
            }
            return Current(l, s);
        }

        // Calls the method by name (public or private, 0 or 1 parameter) on every MonoBehaviour of this object.
        void SendEvent(string function, object argument)
        {
            bool received = false;
            foreach (MonoBehaviour m in go.GetComponents<MonoBehaviour>())
            {
                MethodInfo method = Runtime.Method(m.GetType(), function, 1);
                if (method == null) continue;
                received = true;
                ParameterInfo[] ps = method.GetParameters();
                object arg = null;
                if (ps.Length == 1)
                {
                    Type pt = ps[0].ParameterType;
                    arg = argument == null || pt.IsInstanceOfType(argument) ? argument : Convert.ChangeType(argument, pt, CultureInfo.InvariantCulture);
                    if (arg == null && pt.IsValueType) arg = Activator.CreateInstance(pt);
                }
                Runtime.Call(m, method, arg);
            }
            if (!received) Debug.LogError("AnimationEvent '" + function + "' on '" + go.name + "' has no receiver.");
        }
    }
}
