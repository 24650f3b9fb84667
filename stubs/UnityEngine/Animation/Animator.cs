// Stand-in for the Unity engine (UnityEngine animation): Animator with kept parameters and named states that finish after a fixed time;
// with a controller (its graph shipped as data, Data/Animators/<name>.txt) it follows the graph's transitions, calls the states' behaviours
// and raises their clips' animation events.
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }
        public int nameHash => Animator.StringToHash(name);
        public AnimatorControllerParameterType type { get; set; }
    }

    public struct AnimatorStateInfo
    {
        string state;
        internal string name { get => state ?? ""; set => state = value; }
        public float normalizedTime { get; internal set; }
        public float length => Animator.StateLength;
        public int shortNameHash => Animator.HashOf(name, "");
        public int fullPathHash => Animator.HashOf(name, "Base Layer.");
        // A finished state "<state>" also answers to its own loop "<state>_loop", which it goes on to.
        public bool IsName(string n) => n == name || n == "Base Layer." + name || Animator.Bare(name) && Animator.Names(n, name) || n == name + "_loop" && normalizedTime >= 2;
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
    }

    public class Animator : Behaviour
    {
        // Stand-in length of every state (and of every blank clip), in seconds of stand-in time.
        public const float StateLength = 0.5f;
        static readonly Dictionary<int, string> names = new Dictionary<int, string>();
        static readonly List<string> recent = new List<string>();
        readonly Dictionary<string, (AnimatorControllerParameterType type, float value)> values = new Dictionary<string, (AnimatorControllerParameterType, float)>();
        readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();
        readonly List<string> layers = new List<string> { "Base Layer" };
        string state = "in";
        // The default state starts when first looked at, so a copy made by Instantiate starts afresh.
        float startTime = float.NaN;
        float Elapsed => Time.time - (float.IsNaN(startTime) ? startTime = Time.time : startTime);
        // The playing clip's normalized time: the controller state's time parameter where it has one.
        float ClipTime => current?.time != null ? Get(current.time) : Elapsed / StateLength;
        RuntimeAnimatorController controller;
        // The controller's state now playing (null where the graph has none of that name), whether a state was entered, and the
        // clip time up to which its events are raised.
        AnimatorGraph.State current;
        bool entered;
        float raised;
        // Every animator (a clone keeps its original's controller); those with a controller graph are stepped.
        internal static readonly List<Animator> driven = new List<Animator>();
        public Animator() => driven.Add(this);

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => controller;
            set
            {
                controller = value;
                current = null;
                entered = false;
                if (value?.Graph.Count > 0) state = value.Graph[0].name;
            }
        }

        // Once a frame after the scripts' Update: the default state is entered first (unless a state was played), then one
        // transition whose bool or trigger is set (and consumed) or, for a transition without one, whose state has run its length;
        // then the events of the playing state's clip whose time has come.
        internal static void StepAll()
        {
            foreach (var a in driven.ToArray())
            {
                if (a.destroyed) { driven.Remove(a); continue; }
                if (!(a.controller?.Graph.Count > 0) || !a.isActiveAndEnabled) continue;
                if (!a.entered) a.Go(a.state, 0f);
                else if (a.current != null)
                    foreach (var (param, next) in a.current.transitions)
                        if (param.Length == 0 ? a.Elapsed >= StateLength : a.GetBool(param))
                        {
                            if (param.Length > 0) a.SetBool(param, false);
                            a.Go(next, 0f);
                            break;
                        }
                a.Raise();
            }
        }

        // As the engine does with a clip's animation events: each event whose time the clip has passed since the last frame
        // (a state with a time parameter plays the clip at that parameter's value) calls its method by name, with its argument,
        // on every script of the Animator's object that has one.
        void Raise()
        {
            Advance();
            if (current == null || current.events.Count == 0) return;
            float t = ClipTime, from = raised;
            if (t <= from) return;
            raised = t;
            foreach (var (at, method, arg) in current.events)
                if (at > from && at <= t)
                    foreach (var mb in GetComponents<MonoBehaviour>())
                        if (Lifecycle.Find(mb.GetType(), method, arg == null ? 0 : 1) is var m && m != null)
                            try { m.Invoke(mb, arg == null ? null : new[] { SceneManagement.SceneManager.FromText(arg, m.GetParameters()[0].ParameterType) }); }
                            catch (System.Reflection.TargetInvocationException ex) { Engine.Report(ex.InnerException); }
        }

        void Go(string name, float normalizedTime)
        {
            var prev = current;
            var from = GetCurrentAnimatorStateInfo(0);
            Enter(name, normalizedTime);
            if (prev != null) foreach (var b in prev.behaviours) try { b.OnStateExit(this, from, 0); } catch (System.Exception ex) { Engine.Report(ex); }
            var info = GetCurrentAnimatorStateInfo(0);
            if (current != null) foreach (var b in current.behaviours) try { b.OnStateEnter(this, info, 0); } catch (System.Exception ex) { Engine.Report(ex); }
        }

        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (char c in name ?? "")
            {
                crc ^= c;
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
            }
            int h = (int)~crc;
            names[h] = name;
            recent.Remove(name);
            recent.Add(name);
            return h;
        }
        // A state entered by a bare trigger ("in", "out"...) has no known prefix: it answers to any name "<prefix>_<state>"
        // or "<prefix>_<state>_<variant>", and its hash is that of the last such name the caller hashed to compare with.
        internal static bool Bare(string state) => state.Length > 0 && state.IndexOf('_') < 0;
        internal static bool Names(string n, string state) => n.EndsWith("_" + state) || n.Contains("_" + state + "_");
        internal static int HashOf(string state, string path)
        {
            if (Bare(state))
                for (int i = recent.Count - 1; i >= 0; i--)
                    if (recent[i].StartsWith(path) && Names(recent[i], state) && (path.Length > 0 || !recent[i].StartsWith("Base Layer.")))
                        return StringToHash(recent[i]);
            return StringToHash(path + state);
        }
        static string NameOf(int hash) => names.TryGetValue(hash, out var n) ? n : hash.ToString();

        void Set(string name, AnimatorControllerParameterType type, float value) { values[name] = (type, value); }
        float Get(string name) => values.TryGetValue(name, out var v) ? v.value : 0f;
        public void SetBool(string name, bool value) => Set(name, AnimatorControllerParameterType.Bool, value ? 1f : 0f);
        public void SetBool(int id, bool value) => SetBool(NameOf(id), value);
        public bool GetBool(string name) => Get(name) != 0f;
        public bool GetBool(int id) => GetBool(NameOf(id));
        public void SetInteger(string name, int value) => Set(name, AnimatorControllerParameterType.Int, value);
        public void SetInteger(int id, int value) => SetInteger(NameOf(id), value);
        public int GetInteger(string name) => (int)Get(name);
        public int GetInteger(int id) => GetInteger(NameOf(id));
        public void SetFloat(string name, float value) => Set(name, AnimatorControllerParameterType.Float, value);
        public void SetFloat(int id, float value) => SetFloat(NameOf(id), value);
        public void ResetTrigger(string name) => Set(name, AnimatorControllerParameterType.Trigger, 0f);
        public void ResetTrigger(int id) => ResetTrigger(NameOf(id));
        public void SetTrigger(int id) => SetTrigger(NameOf(id));
        // A trigger that a transition of the controller's playing state takes is set for it; any other moves to the state
        // "<prefix of the current state>_<trigger>" and is consumed.
        public void SetTrigger(string name)
        {
            if (current != null && current.transitions.Exists(t => t.param == name)) { Set(name, AnimatorControllerParameterType.Trigger, 1f); return; }
            Set(name, AnimatorControllerParameterType.Trigger, 0f);
            Advance();
            int i = state.LastIndexOf('_');
            Enter(i > 0 ? state.Substring(0, i + 1) + name : name, 0f);
        }
        public AnimatorControllerParameter[] parameters
        {
            get
            {
                var list = new List<AnimatorControllerParameter>();
                foreach (var kv in values) list.Add(new AnimatorControllerParameter { name = kv.Key, type = kv.Value.type });
                return list.ToArray();
            }
        }

        void Enter(string name, float normalizedTime)
        {
            if (name.StartsWith("Base Layer.")) name = name.Substring("Base Layer.".Length);
            At(name);
            entered = true;
            startTime = Time.time - normalizedTime * StateLength;
        }
        void At(string name)
        {
            state = name;
            current = controller?.Graph.Find(s => s.name == name);
            raised = -1f;
        }
        // The game's state naming: "<prefix>_in" goes on to "<prefix>_loop", "<prefix>_out" to "<prefix>_idle",
        // one state length after it finished (normalizedTime 2), so waits for both its end and the next state are met.
        void Advance()
        {
            int i = state.LastIndexOf('_');
            string suffix = state.Substring(i + 1), next = suffix == "in" ? "loop" : suffix == "out" ? "idle" : null;
            if (next != null && Elapsed >= 2 * StateLength)
            {
                startTime += 2 * StateLength;
                At(state.Substring(0, i + 1) + next);
            }
        }
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (normalizedTime == float.NegativeInfinity) { if (stateName == state) return; normalizedTime = 0f; }
            if (controller?.Graph.Count > 0) { Go(stateName, normalizedTime); return; }
            Enter(stateName, normalizedTime);
        }
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) => Play(NameOf(stateNameHash), layer, normalizedTime);
        public void Update(float deltaTime) { startTime = Time.time - Elapsed - deltaTime; Advance(); }
        public bool IsInTransition(int layerIndex) => false;
        public int GetLayerIndex(string layerName)
        {
            if (!layers.Contains(layerName)) layers.Add(layerName);
            return layers.IndexOf(layerName);
        }
        public void SetLayerWeight(int layerIndex, float weight) { layerWeights[layerIndex] = weight; }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Advance();
            return new AnimatorStateInfo { name = state, normalizedTime = ClipTime };
        }
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) => new[] { new AnimatorClipInfo { clip = new AnimationClip { name = state } } };
    }

    public class AnimationClip : Object
    {
        public float length { get; set; } = Animator.StateLength;
        public float frameRate { get; set; } = 60f;
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}

namespace UnityEngine
{
    // An animator controller asset: its state graph is read by name from Data/Animators/<name>.txt, one state a line, the first
    // the default: "<state> [<Behaviour> [field=value ...]]... [<bool or trigger>><next>]... [><next>] [~<float>] [<method>[(<arg>)]@<time>]..."
    // (">next" leaves when the state has run; "~float" plays the clip at that parameter's value; "method@time" is an animation event
    // of the state's clip at that normalized time, 1 its end).
    public class RuntimeAnimatorController : Object
    {
        List<AnimatorGraph.State> graph;
        internal List<AnimatorGraph.State> Graph => graph ??= AnimatorGraph.Read(name);
    }

    internal static class AnimatorGraph
    {
        internal class State
        {
            internal string name;
            internal readonly List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
            internal readonly List<(string param, string next)> transitions = new List<(string, string)>();
            internal readonly List<(float at, string method, string arg)> events = new List<(float, string, string)>();
            internal string time;
        }

        internal static List<State> Read(string name)
        {
            var list = new List<State>();
            var file = System.IO.Path.Combine(System.AppContext.BaseDirectory, "Data", "Animators", name + ".txt");
            if (!System.IO.File.Exists(file)) return list;
            foreach (var line in System.IO.File.ReadAllLines(file))
            {
                var w = line.Split((char[])null, System.StringSplitOptions.RemoveEmptyEntries);
                if (w.Length == 0 || w[0].StartsWith("#")) continue;
                var s = new State { name = w[0] };
                for (int i = 1; i < w.Length; i++)
                {
                    int t = w[i].IndexOf('>'), e = w[i].IndexOf('='), at = w[i].IndexOf('@'), arg = w[i].IndexOf('(');
                    if (at > 0) s.events.Add((float.Parse(w[i].Substring(at + 1), System.Globalization.CultureInfo.InvariantCulture),
                        w[i].Substring(0, arg > 0 ? arg : at), arg > 0 ? w[i].Substring(arg + 1, at - arg - 2) : null));
                    else if (w[i][0] == '~') s.time = w[i].Substring(1);
                    else if (t >= 0) s.transitions.Add((w[i].Substring(0, t), w[i].Substring(t + 1)));
                    else if (e > 0) SceneManagement.SceneManager.SetMember(s.behaviours[s.behaviours.Count - 1], w[i].Substring(0, e), w[i].Substring(e + 1));
                    else s.behaviours.Add(ScriptableObject.CreateInstance(SceneManagement.SceneManager.ResolveType(w[i])) as StateMachineBehaviour);
                }
                list.Add(s);
            }
            return list;
        }
    }
}
