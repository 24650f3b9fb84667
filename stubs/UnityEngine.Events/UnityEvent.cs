// Stand-in for Unity's UnityEngine.Events: events holding real listener lists that Invoke calls, after the persistent calls
// that scene or prefab data gives them.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        // Runtime listeners: not copied by Instantiate, so a clone (made without running constructors) starts with none.
        [System.NonSerialized] List<System.Delegate> runtimeListeners;
        protected List<System.Delegate> listeners => runtimeListeners ??= new List<System.Delegate>();
        public void RemoveAllListeners() => listeners.Clear();

        // A persistent call: the method ("<ComponentClass>.<Method>") of that component on the target object, with the constant
        // argument (JSON) where one is given. Copied to a clone with its event, the target mapped to the clone's own object.
        [System.Serializable]
        internal class PersistentCall
        {
            public GameObject target;
            public string method;
            public string arg;
        }
        internal List<PersistentCall> persistentCalls;

        // A method taking one argument gets the constant, else the event's own argument, else its type's default.
        protected void InvokePersistent(params object[] args)
        {
            foreach (var call in persistentCalls?.ToArray() ?? new PersistentCall[0])
            {
                if (!call.target) continue;
                int dot = call.method.LastIndexOf('.');
                var type = SceneManagement.SceneManager.ResolveType(call.method.Substring(0, dot));
                var methods = type.GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(m => m.Name == call.method.Substring(dot + 1) && m.GetParameters().Length <= 1).ToList();
                int count = call.arg != null || args.Length == 1 ? 1 : 0;
                var method = methods.FirstOrDefault(m => m.GetParameters().Length == count) ?? methods.First();
                var ps = method.GetParameters().Select(p => p.ParameterType).ToArray();
                var pass = ps.Length == 0 ? null : new[] { call.arg != null ? JToken.Parse(call.arg).ToObject(ps[0]) : args.Length == 1 ? args[0] : ps[0].IsValueType ? System.Activator.CreateInstance(ps[0]) : null };
                method.Invoke(call.target.GetComponent(type), BindingFlags.DoNotWrapExceptions, null, pass, null);
            }
        }
    }

    [System.Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.RemoveAll(d => d.Equals(call));
        public void Invoke() { InvokePersistent(); foreach (UnityAction a in listeners.ToArray()) a(); }
    }

    [System.Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => listeners.RemoveAll(d => d.Equals(call));
        public void Invoke(T0 arg0) { InvokePersistent(arg0); foreach (UnityAction<T0> a in listeners.ToArray()) a(arg0); }
    }
}
