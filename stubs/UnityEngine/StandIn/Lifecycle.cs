// Stand-in for the Unity engine (UnityEngine core): calls the script messages (Awake, OnEnable, Start, ...) by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.StandIn
{
    internal static class Lifecycle
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo Find(Type type, string name, int args)
        {
            if (cache.TryGetValue((type, name, args), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args && !x.IsGenericMethodDefinition);
            return cache[(type, name, args)] = m;
        }

        internal static void Call(Object target, string name)
        {
            var m = Find(target.GetType(), name, 0);
            if (m == null) return;
            object r = Invoke(m, target, null);
            // Any message whose method returns an IEnumerator is started as a coroutine here.
            // Unity does this for Start but rejects an Update written as a coroutine with a script
            // error.
            if (r is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
        }

        static object Invoke(MethodInfo m, object target, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException ex) { Engine.Report(ex.InnerException ?? ex); }
            return null;
        }

        internal static IEnumerable<GameObject> Subtree(GameObject g, bool all)
        {
            yield return g;
            foreach (var c in g.tr.children.ToArray())
                if (all || c.gameObject.activeSelf) foreach (var x in Subtree(c.gameObject, all)) yield return x;
        }

        internal static void ActiveChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (now == was) return;
            if (now) ActivateTree(go);
            else DeactivateTree(go);
        }

        internal static void DeactivateTree(GameObject go)
        {
            foreach (var g in Subtree(go, false).ToArray())
                foreach (var mb in g.components.OfType<MonoBehaviour>().ToArray())
                {
                    mb.StopAllCoroutines();
                    if (mb.awoken && mb.enabledRaw) Call(mb, "OnDisable");
                }
        }

        internal static void ActivateTree(GameObject go)
        {
            foreach (var g in Subtree(go, false).ToArray())
                foreach (var mb in g.components.OfType<MonoBehaviour>().ToArray())
                    if (g.activeInHierarchy) Activate(mb);
        }

        internal static void Activate(MonoBehaviour mb)
        {
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            if (mb.enabledRaw && mb.isActiveAndEnabled) Call(mb, "OnEnable");
        }
    }
}
