// Stand-in for the Unity engine (UnityEngine core): the transform hierarchy (parent, children, position, rotation, scale).
using System.Collections;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPos;
        Quaternion localRot = Quaternion.identity;
        Vector3 localScl = Vector3.one;

        internal Transform() { }

        public Vector3 localPosition { get => localPos; set => localPos = value; }
        public Quaternion localRotation { get => localRot; set => localRot = value; }
        public Vector3 localScale { get => localScl; set => localScl = value; }
        public Vector3 localEulerAngles { get => localRot.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 position { get => parentT ? parentT.TransformPoint(localPos) : localPos; set => localPosition = parentT ? parentT.InverseTransformPoint(value) : value; }
        public Quaternion rotation { get => parentT ? parentT.rotation * localRot : localRot; set => localRotation = parentT ? Quaternion.Inverse(parentT.rotation) * value : value; }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => parentT ? Vector3.Scale(parentT.lossyScale, localScl) : localScl;
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Transform parent { get => parentT; set => SetParent(value); }
        /// <summary>
        /// Internal here, where Unity's root is public.
        /// </summary>
        internal Transform root { get { var t = this; while (t.parentT != null) t = t.parentT; return t; } }
        /// <summary>
        /// On a blank object an index past the end makes blank children up to it; otherwise the
        /// list throws ArgumentOutOfRangeException, where Unity throws a UnityException.
        /// </summary>
        public Transform GetChild(int index)
        {
            while (go.blank && index >= children.Count) BlankChild("Child" + children.Count);
            return children[index];
        }
        // Answered as a RectTransform, which serves both a UI lookup and a plain one.
        Transform BlankChild(string n)
        {
            var g = new GameObject(n, true, false) { blank = true };
            g.tr.AttachTo(this);
            return g.tr;
        }
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentT) return;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            var go = gameObject;
            bool was = go.activeInHierarchy;
            var oldScene = root.gameObject.sceneData;
            if (parentT != null) parentT.children.Remove(this); else go.sceneData?.roots.Remove(this.go);
            parentT = p;
            if (p != null) { p.children.Add(this); go.sceneData = null; }
            else { go.sceneData = oldScene; oldScene?.roots.Add(go); }
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                var ps = p ? p.lossyScale : Vector3.one;
                localScale = new Vector3(ps.x != 0 ? ws.x / ps.x : 0, ps.y != 0 ? ws.y / ps.y : 0, ps.z != 0 ? ws.z / ps.z : 0);
            }
            Lifecycle.ActiveChanged(go, was);
        }
        internal void AttachTo(Transform p) { parentT = p; p.children.Add(this); }
        internal void CopyLocal(Transform src) { localPos = src.localPos; localRot = src.localRot; localScl = src.localScl; }
        internal void TakeOver(Transform old)
        {
            CopyLocal(old);
            parentT = old.parentT;
            if (parentT != null) parentT.children[parentT.children.IndexOf(old)] = this;
            children.AddRange(old.children);
            foreach (var c in children) c.parentT = this;
        }
        public void SetPositionAndRotation(Vector3 position, Quaternion rotation) { this.position = position; this.rotation = rotation; }

        public int GetSiblingIndex() => parentT != null ? parentT.children.IndexOf(this) : go.sceneData?.roots.IndexOf(go) ?? 0;
        /// <summary>
        /// On a blank object a name that is not found makes a blank child, where Unity returns
        /// null.
        /// </summary>
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                var next = t.children.Find(c => c.name == part);
                if (next == null && t.go.blank) next = t.BlankChild(part);
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        public Vector3 TransformPoint(Vector3 p) { var v = localPos + localRot * Vector3.Scale(localScl, p); return parentT ? parentT.TransformPoint(v) : v; }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var v = Quaternion.Inverse(localRot) * ((parentT ? parentT.InverseTransformPoint(p) : p) - localPos);
            return new Vector3(localScl.x != 0 ? v.x / localScl.x : 0, localScl.y != 0 ? v.y / localScl.y : 0, localScl.z != 0 ? v.z / localScl.z : 0);
        }
    }
}
