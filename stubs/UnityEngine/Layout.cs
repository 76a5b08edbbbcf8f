// A plain stand-in for the engine's layout groups (UnityEngine.UI), not the engine.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public class RectOffset
    {
        public int left, right, top, bottom;
    }

    /// <summary>A dirty group (changed property, enabled, children changed) is laid out in the frame.</summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        readonly List<RectTransform> m_RectChildren = new List<RectTransform>();
        readonly float[] m_TotalMin = new float[2], m_TotalPreferred = new float[2], m_TotalFlexible = new float[2];
        internal bool m_Dirty;

        public RectOffset padding { get { return m_Padding; } set { SetProperty(ref m_Padding, value); } }
        protected List<RectTransform> rectChildren => m_RectChildren;
        protected RectTransform rectTransform => (RectTransform)transform;
        public float preferredWidth => m_TotalPreferred[0];
        public float preferredHeight => m_TotalPreferred[1];

        /// <summary>Gathers the active children.</summary>
        public virtual void CalculateLayoutInputHorizontal()
        {
            m_RectChildren.Clear();
            // Unity also skips children whose layout elements set ignoreLayout; here every active
            // RectTransform child takes part.
            foreach (Transform child in transform)
                if (child is RectTransform rect && child.gameObject.activeSelf) m_RectChildren.Add(rect);
        }

        public abstract void CalculateLayoutInputVertical();
        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();

        protected float GetTotalMinSize(int axis) { return m_TotalMin[axis]; }
        protected float GetTotalPreferredSize(int axis) { return m_TotalPreferred[axis]; }
        protected float GetTotalFlexibleSize(int axis) { return m_TotalFlexible[axis]; }

        protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, float totalFlexible, int axis)
        {
            m_TotalMin[axis] = totalMin;
            m_TotalPreferred[axis] = totalPreferred;
            m_TotalFlexible[axis] = totalFlexible;
        }

        protected void SetProperty<T>(ref T currentValue, T newValue)
        {
            if (EqualityComparer<T>.Default.Equals(currentValue, newValue)) return;
            currentValue = newValue;
            SetDirty();
        }

        protected void SetDirty() { m_Dirty = true; }
        protected override void OnEnable() { SetDirty(); }
        protected virtual void OnTransformChildrenChanged() { SetDirty(); }

        internal void Rebuild()
        {
            m_Dirty = false;
            CalculateLayoutInputHorizontal();
            SetLayoutHorizontal();
            CalculateLayoutInputVertical();
            SetLayoutVertical();
        }
    }

    /// <summary>Children keep their own sizes and are stacked from the top-left corner inside the padding.</summary>
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;

        /// <summary>
        /// Unity reads each child's min, preferred and flexible sizes through LayoutUtility; this
        /// stub uses sizeDelta, so the min and preferred totals match and the flexible total is 0.
        /// </summary>
        static float Size(RectTransform child, int axis) { return axis == 0 ? child.sizeDelta.x : child.sizeDelta.y; }

        /// <summary>Along the stacking axis the sizes and spacings add up; across it the largest child counts.</summary>
        protected void CalcAlongAxis(int axis, bool isVertical)
        {
            var pad = axis == 0 ? padding.left + padding.right : padding.top + padding.bottom;
            var alongOtherAxis = isVertical != (axis == 1);
            var sizes = rectChildren.Select(child => Size(child, axis)).ToList();
            var total = sizes.Count == 0 ? 0 : alongOtherAxis ? sizes.Max() : sizes.Sum() + m_Spacing * (sizes.Count - 1);
            SetLayoutInputForAxis(pad + total, pad + total, 0, axis);
        }

        /// <summary>Places each child from the left edge (x) or down from the top edge (y), inside the padding.</summary>
        protected void SetChildrenAlongAxis(int axis, bool isVertical)
        {
            var rect = rectTransform.rect;
            var alongOtherAxis = isVertical != (axis == 1);
            float at = axis == 0 ? padding.left : padding.top;
            foreach (var child in rectChildren)
            {
                var size = Size(child, axis);
                var position = child.localPosition;
                // Children are only moved, from the top-left inside the padding; Unity can also
                // resize them and honours childAlignment.
                if (axis == 0) position.x = rect.xMin + at + size * child.pivot.x;
                else position.y = rect.yMax - at - size * (1 - child.pivot.y);
                child.localPosition = position;
                if (!alongOtherAxis) at += size + m_Spacing;
            }
        }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        public override void CalculateLayoutInputHorizontal()
        {
            base.CalculateLayoutInputHorizontal();
            CalcAlongAxis(0, true);
        }

        public override void CalculateLayoutInputVertical() { CalcAlongAxis(1, true); }
        public override void SetLayoutHorizontal() { SetChildrenAlongAxis(0, true); }
        public override void SetLayoutVertical() { SetChildrenAlongAxis(1, true); }
    }

    public static class LayoutRebuilder
    {
        /// <summary>Lays out the groups under the root at once, the deepest first.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            foreach (Transform child in layoutRoot)
                if (child is RectTransform rect) ForceRebuildLayoutImmediate(rect);
            foreach (var group in layoutRoot.GetComponents<LayoutGroup>()) group.Rebuild();
        }
    }
}
