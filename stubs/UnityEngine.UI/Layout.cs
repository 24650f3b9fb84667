// Stand-in for Unity UI (UnityEngine.UI): layout groups that place their active child rects, and the canvas scaler.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class LayoutGroup : UnityEngine.EventSystems.UIBehaviour
    {
        protected readonly List<RectTransform> rectChildren = new List<RectTransform>();

        public virtual void CalculateLayoutInputHorizontal()
        {
            rectChildren.Clear();
            foreach (Transform c in transform)
                if (c is RectTransform r && c.gameObject.activeInHierarchy) rectChildren.Add(r);
        }
        public virtual void CalculateLayoutInputVertical() { }
        public virtual void SetLayoutHorizontal() { }
        public virtual void SetLayoutVertical() { }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize = new Vector2(100f, 100f);
        public Vector2 spacing;
        public int constraintCount = 2;

        public override void SetLayoutHorizontal() => Place(0);
        public override void SetLayoutVertical() => Place(1);

        void Place(int axis)
        {
            // Columns are always constraintCount here, while Unity's GridLayoutGroup also applies
            // padding, child alignment, start corner and a flexible constraint that fits columns
            // to the width.
            int columns = Mathf.Max(1, constraintCount);
            for (int i = 0; i < rectChildren.Count; i++)
            {
                var r = rectChildren[i];
                Vector2 size = r.sizeDelta, pos = r.anchoredPosition;
                size[axis] = cellSize[axis];
                pos[axis] = axis == 0 ? (i % columns) * (cellSize.x + spacing.x) : -(i / columns) * (cellSize.y + spacing.y);
                r.sizeDelta = size;
                r.anchoredPosition = pos;
            }
        }
    }

    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : UnityEngine.EventSystems.UIBehaviour
    {
        public Vector2 referenceResolution = new Vector2(800f, 600f);
    }
}
