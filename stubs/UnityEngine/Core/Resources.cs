// Stand-in for the Unity engine (UnityEngine core): asset loads, answered with a blank asset of the asked type (the same one per path).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> loaded = new Dictionary<(string, Type), Object>();

        /// <summary>
        /// A missing path still yields a blank of type T (null only for an abstract type), cached
        /// per path and type, where Unity returns null when nothing is at the path.
        /// </summary>
        public static T Load<T>(string path) where T : Object => (T)Loaded(path, typeof(T));

        internal static Object Loaded(string path, Type t)
        {
            if (loaded.TryGetValue((path, t), out var o) && o) return o;
            var blank = Blank(t, path.Substring(path.LastIndexOf('/') + 1));
            loaded[(path, t)] = blank;
            return blank;
        }

        internal static Object Blank(Type t, string name)
        {
            if (t.IsAbstract) return null;
            if (t == typeof(GameObject)) return new GameObject(name, false, false) { blank = true };
            if (typeof(Component).IsAssignableFrom(t))
            {
                var c = SceneContent.Prefab(new GameObject(name, typeof(RectTransform).IsAssignableFrom(t), false) { blank = true }.AttachNew(t));
                SceneManager.Fill(c, 0);
                return c;
            }
            var o = typeof(ScriptableObject).IsAssignableFrom(t) ? ScriptableObject.CreateInstance(t) : (Object)Activator.CreateInstance(t, true);
            o.name = name;
            return o;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Begin(null);
            return op;
        }
    }
}
