// Stand-in for the Unity engine (UnityEngine core): the base object with names, destruction, cloning and finding.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        readonly int id = ++nextId;
        string objName = "";
        internal bool destroyed;

        public virtual string name { get => objName; set => objName = value ?? ""; }
        public override string ToString() => name + " (" + GetType().FullName + ")";
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;
        public override int GetHashCode() => id;

        public static implicit operator bool(Object o) => o is not null && !o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool an = !a, bn = !b;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void Destroy(Object obj) { if (obj) Engine.pendingDestroy.Add(obj); }
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // A child object is silently left where it is, while Unity warns that
            // DontDestroyOnLoad works only for root objects.
            if (go && go.transform.parent == null) go.MoveToScene(SceneManagement.SceneManager.DontDestroyScene);
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Instantiate((Object)original, parent, worldPositionStays);
        public static Object Instantiate(Object original) => Clone(original, null, true);
        public static Object Instantiate(Object original, Transform parent) => Clone(original, parent, false);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Clone(original, parent, instantiateInWorldSpace);

        static Object Clone(Object original, Transform parent, bool worldStays)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                CopyFields(so, copy, null);
                copy.name = so.name + "(Clone)";
                copy.Created();
                return copy;
            }
            var srcGo = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var clone = CloneTree(srcGo, map);
            clone.name = srcGo.name + "(Clone)";
            foreach (var kv in map) if (kv.Key is Component c) CopyFields(c, kv.Value, map);
            foreach (var kv in map) if (kv.Key is Transform t) ((Transform)kv.Value).CopyLocal(t);
            if (worldStays) { clone.tr.localPosition = srcGo.tr.position; clone.tr.localRotation = srcGo.tr.rotation; }
            clone.SetActiveRaw(false);
            if (parent) clone.transform.SetParent(parent, worldStays);
            else clone.MoveToScene(SceneManagement.SceneManager.ActiveData);
            clone.SetActive(srcGo.activeSelf);
            return original is GameObject ? clone : map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, src.transform is RectTransform, false);
            go.SetActiveRaw(src.activeSelf);
            go.blank = src.blank;
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var n = go.AttachNew(c.GetType());
                if (c is Behaviour b) ((Behaviour)n).enabledRaw = b.enabled;
                map[c] = n;
            }
            foreach (var ch in src.transform.children) CloneTree(ch.gameObject, map).transform.AttachTo(go.transform);
            return go;
        }

        static readonly Type[] engineBases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject), typeof(Transform) };
        static readonly object skip = new object();
        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            bool all = src.GetType().Assembly == typeof(Object).Assembly;
            for (var t = src.GetType(); t != null && Array.IndexOf(engineBases, t) < 0; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || !all && !f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
                    var v = Remap(f.GetValue(src), map);
                    if (v != skip) f.SetValue(dst, v);
                }
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            var t = v?.GetType();
            // A null value stays null in the clone, while Unity's serializer gives a null
            // serializable class, array or list field an empty instance.
            if (v == null || t.IsValueType || v is string) return v;
            if (v is Object o) return map != null && map.TryGetValue(o, out var n) ? n : v;
            if (v is Array a)
            {
                var na = (Array)a.Clone();
                for (int i = 0; i < na.Length; i++) na.SetValue(Remap(na.GetValue(i), map), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v) nl.Add(Remap(x, map));
                return nl;
            }
            // The value's runtime type decides what is copied here, while Unity's serializer goes
            // by the field's declared type unless SerializeReference is used.
            if (!t.IsDefined(typeof(SerializableAttribute), false) || t.Assembly == typeof(object).Assembly) return skip;
            // Made as the serializer makes it: by its parameterless constructor where there is one, so fields it does not copy keep their initial values.
            var copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(v, copy, map);
            return copy;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T), false);
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => (T)FindObjectOfType(typeof(T), includeInactive);
        static Object FindObjectOfType(Type type, bool includeInactive) => Engine.FindAll(type, includeInactive).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Engine.FindAll(typeof(T), false).Cast<T>().ToArray();
    }
}
