// Stand-in for the Unity engine (UnityEngine core): game objects holding components in a hierarchy.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform tr;
        internal SceneData sceneData;
        // Made by the engine for scene or prefab content that is not written (a filled field, a child it answered, a blank asset, a clone of one).
        internal bool blank;
        bool activeSelfFlag = true;
        string tagName = "Untagged";

        public GameObject(string name) : this(name, false, true) { }
        public GameObject(string name, params Type[] components) : this(name, components.Any(t => typeof(RectTransform).IsAssignableFrom(t)), true)
        {
            foreach (var t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }
        internal GameObject(string name, bool rect, bool inScene)
        {
            this.name = name;
            tr = rect ? new RectTransform() : new Transform();
            tr.go = this;
            components.Add(tr);
            Engine.gameObjects.Add(this);
            if (inScene) MoveToScene(SceneManager.ActiveData);
        }

        public GameObject gameObject => this;
        public Transform transform => tr;
        public bool activeSelf => activeSelfFlag;
        internal bool activeChain => activeSelfFlag && (tr.parent == null || tr.parent.gameObject.activeChain);
        public bool activeInHierarchy => activeChain && transform.root.gameObject.sceneData != null && !destroyed;
        /// <summary>
        /// Any int is kept here, while Unity accepts only layers 0 to 31 and reports others as an
        /// error.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any name is accepted here and null becomes Untagged, while Unity throws for a tag that
        /// is not defined.
        /// </summary>
        public string tag { get => tagName; set => tagName = value ?? "Untagged"; }
        public Scene scene => new Scene(transform.root.gameObject.sceneData);

        public bool CompareTag(string tag) => tagName == tag;

        public void SetActive(bool value)
        {
            if (value == activeSelfFlag) return;
            bool was = activeInHierarchy;
            activeSelfFlag = value;
            Lifecycle.ActiveChanged(this, was);
        }
        internal void SetActiveRaw(bool value) => activeSelfFlag = value;

        internal void MoveToScene(SceneData s)
        {
            bool was = activeInHierarchy;
            sceneData?.roots.Remove(this);
            sceneData = s;
            s?.roots.Add(this);
            Lifecycle.ActiveChanged(this, was);
        }

        internal Component AttachNew(Type t)
        {
            if (typeof(Transform).IsAssignableFrom(t))
            {
                if (t.IsInstanceOfType(tr)) return tr;
                var nt = (Transform)Activator.CreateInstance(t, true);
                nt.go = this;
                nt.TakeOver(tr);
                components[0] = nt;
                tr = nt;
                return nt;
            }
            foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.type) == null) AttachNew(r.type);
            var c = (Component)Activator.CreateInstance(t, true);
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour mb) Engine.behaviours.Add(mb);
            return c;
        }

        /// <summary>
        /// DisallowMultipleComponent is not checked here, while Unity refuses a second such
        /// component and returns null.
        /// </summary>
        public Component AddComponent(Type componentType)
        {
            int before = components.Count;
            var c = AttachNew(componentType);
            if (activeInHierarchy) foreach (var mb in components.Skip(before).OfType<MonoBehaviour>().ToArray()) Lifecycle.Activate(mb);
            return c;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            var found = components.FirstOrDefault(c => type.IsInstanceOfType(c));
            // On a blank object, a missing concrete component type is attached, filled and
            // activated rather than giving null as Unity does.
            if (found != null || !blank || type.IsAbstract || type.IsInterface || !typeof(Component).IsAssignableFrom(type)) return found;
            var c = SceneContent.Prefab(AttachNew(type));
            SceneManager.Fill(c, 1);
            if (activeInHierarchy && c is MonoBehaviour mb) Lifecycle.Activate(mb);
            return c;
        }
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => activeChain ? Lifecycle.Subtree(this, false).SelectMany(g => g.components.OfType<T>()).ToArray() : new T[0];
        public T GetComponentInParent<T>()
        {
            // Only components the objects carry: a lookup up the hierarchy adds none to a blank object.
            for (var t = tr; t != null; t = t.parent) if (t.gameObject.activeChain && t.gameObject.components.OfType<T>().FirstOrDefault() is T c) return c;
            return default;
        }

        public static GameObject Find(string name)
        {
            var parts = name.TrimStart('/').Split('/', 2);
            foreach (var g in Engine.gameObjects.ToArray())
            {
                if (g.name != parts[0] || !g.activeInHierarchy || name.StartsWith("/") && g.tr.parent != null) continue;
                var t = parts.Length > 1 ? g.tr.Find(parts[1]) : g.tr;
                if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
            }
            return null;
        }
    }
}
