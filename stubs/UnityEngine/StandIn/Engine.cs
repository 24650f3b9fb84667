// Stand-in for the Unity engine (UnityEngine core): the frame loop that the player and the tests step.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    public static class Engine
    {
        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<ScriptableObject> scriptables = new List<ScriptableObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<AsyncOperation> operations = new List<AsyncOperation>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();

        public static event Action AfterUpdate;

        // Set when the cabinet enters its error state (AcError): the clock runs on, no script is stepped.
        public static bool Halted { get; internal set; }

        public static void Run(int frames) { for (int i = 0; i < frames; i++) Step(); }

        public static void Step()
        {
            Time.Advance();
            if (Halted) return;
            FrameSynchronizationContext.Main.Run();
            foreach (var op in operations.ToArray())
            {
                bool done = true;
                try { done = op.step == null || op.step(); } catch (Exception ex) { Report(ex); }
                if (done) op.Finish();
            }
            var list = behaviours.ToArray();
            foreach (var mb in list) if (!mb.started && mb.isActiveAndEnabled) { mb.started = true; Lifecycle.Call(mb, "Start"); }
            for (Time.inFixed = true; Time.fixedAccum >= Time.fixedDeltaTime; Time.fixedAccum -= Time.fixedDeltaTime)
                foreach (var mb in list) if (mb.started && mb.isActiveAndEnabled) Lifecycle.Call(mb, "FixedUpdate");
            Time.inFixed = false;
            foreach (var mb in list) if (mb.started && mb.isActiveAndEnabled) Lifecycle.Call(mb, "Update");
            foreach (var c in coroutines.ToArray()) if (c.Ready(false)) c.Advance();
            Animator.StepAll();
            foreach (var mb in list) if (mb.started && mb.isActiveAndEnabled) Lifecycle.Call(mb, "LateUpdate");
            if (AfterUpdate != null) foreach (Action a in AfterUpdate.GetInvocationList()) try { a(); } catch (Exception ex) { Report(ex); }
            foreach (var c in coroutines.ToArray()) if (c.Ready(true)) c.Advance();
            FlushDestroy();
        }

        static void FlushDestroy()
        {
            while (pendingDestroy.Count > 0)
            {
                var o = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                DestroyNow(o);
            }
        }

        public static void Reset()
        {
            foreach (var g in gameObjects.Where(g => g.tr.parent == null).ToArray()) DestroyNow(g);
            foreach (var s in scriptables.ToArray()) DestroyNow(s);
            gameObjects.Clear(); behaviours.Clear(); scriptables.Clear(); coroutines.Clear();
            operations.Clear(); pendingDestroy.Clear(); Animator.driven.Clear();
            FrameSynchronizationContext.Main.Clear();
            SceneManager.ResetScenes();
            reported.Clear();
            Time.ResetClock();
            Halted = false;
            AcError.Clear();
        }

        // Like the engine console's collapse: an exception thrown again at the same place is printed once.
        static readonly HashSet<string> reported = new HashSet<string>();

        internal static void Report(Exception ex)
        {
            if (reported.Add(ex.GetType().FullName + ex.Message + ex.StackTrace?.Split('\n')[0]))
                Console.Error.WriteLine(ex.GetType().FullName + ": " + ex.Message + "\n" + ex.StackTrace);
        }

        internal static void DestroyNow(Object o)
        {
            if (!o) return;
            switch (o)
            {
                case GameObject g:
                    if (g.activeInHierarchy) Lifecycle.DeactivateTree(g);
                    var all = Lifecycle.Subtree(g, true).ToArray();
                    foreach (var x in all)
                        foreach (var mb in x.components.OfType<MonoBehaviour>().ToArray())
                            if (mb.awoken) Lifecycle.Call(mb, "OnDestroy");
                    if (g.tr.parent != null) g.tr.parent.children.Remove(g.tr);
                    g.sceneData?.roots.Remove(g);
                    foreach (var x in all)
                    {
                        foreach (var c in x.components) Forget(c);
                        gameObjects.Remove(x);
                        x.destroyed = true;
                    }
                    break;
                // Destroying a Transform on its own does nothing in this stub and reports nothing,
                // unlike Unity, which refuses it with an error telling you to destroy the
                // GameObject instead.
                case Transform:
                    break;
                case Component c:
                    if (c is MonoBehaviour m)
                    {
                        if (m.awoken && m.isActiveAndEnabled) Lifecycle.Call(m, "OnDisable");
                        if (m.awoken) Lifecycle.Call(m, "OnDestroy");
                    }
                    c.gameObject?.components.Remove(c);
                    Forget(c);
                    break;
                case ScriptableObject so:
                    Lifecycle.Call(so, "OnDisable");
                    Lifecycle.Call(so, "OnDestroy");
                    scriptables.Remove(so);
                    so.destroyed = true;
                    break;
                default:
                    o.destroyed = true;
                    break;
            }
        }

        static void Forget(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                behaviours.Remove(mb);
                foreach (var co in coroutines.Where(x => ReferenceEquals(x.owner, mb)).ToArray()) co.Stop();
            }
            c.destroyed = true;
        }

        internal static IEnumerable<Object> FindAll(Type type, bool includeInactive)
        {
            if (typeof(ScriptableObject).IsAssignableFrom(type)) return scriptables.Where(type.IsInstanceOfType).ToArray();
            var gos = gameObjects.Where(g => g.tr.root.gameObject.sceneData != null && (includeInactive || g.activeInHierarchy) && !g.destroyed);
            if (type == typeof(GameObject)) return gos.ToArray();
            return gos.SelectMany(g => g.components).Where(type.IsInstanceOfType).ToArray();
        }
    }
}
