// Stand-in for the Unity engine (part: UnityEngine.UI layout): layout groups, ContentSizeFitter, LayoutRebuilder,
// ScrollRect. Layout is applied when LayoutRebuilder.ForceRebuildLayoutImmediate is called; children keep their
// own sizes (there are no preferred sizes), only positions are set, plus the cross size when force-expanded.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [Serializable]
    public class RectOffset
    {
        public int left;
        public int right;
        public int top;
        public int bottom;

        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int horizontal { get { return left + right; } }
        public int vertical { get { return top + bottom; } }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

        public RectOffset padding { get { return m_Padding; } set { m_Padding = value; } }
        public TextAnchor childAlignment { get { return m_ChildAlignment; } set { m_ChildAlignment = value; } }
        protected RectTransform rectTransform { get { return (RectTransform)transform; } }

        protected List<RectTransform> rectChildren
        {
            get
            {
                var list = new List<RectTransform>();
                foreach (Transform t in transform.m_children)
                {
                    if (t is RectTransform rt && t.m_gameObject.activeSelf) list.Add(rt);
                }
                return list;
            }
        }

        internal abstract void Arrange();
        internal abstract Vector2 Preferred();

        protected float AlignFactor(int axis)
        {
            int a = (int)m_ChildAlignment;
            return axis == 0 ? (a % 3) * 0.5f : (a / 3) * 0.5f;
        }

        /// <summary>Places a child by its top-left corner, measured from the parent's top-left, in layout units.</summary>
        protected static void Place(RectTransform child, float left, float top, float width, float height)
        {
            child.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, left, width);
            child.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, top, height);
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;
        [SerializeField] protected bool m_ChildForceExpandWidth = true;
        [SerializeField] protected bool m_ChildForceExpandHeight = true;
        [SerializeField] protected bool m_ChildControlWidth = true;
        [SerializeField] protected bool m_ChildControlHeight = true;

        public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }
        public bool childForceExpandWidth { get { return m_ChildForceExpandWidth; } set { m_ChildForceExpandWidth = value; } }
        public bool childForceExpandHeight { get { return m_ChildForceExpandHeight; } set { m_ChildForceExpandHeight = value; } }
        public bool childControlWidth { get { return m_ChildControlWidth; } set { m_ChildControlWidth = value; } }
        public bool childControlHeight { get { return m_ChildControlHeight; } set { m_ChildControlHeight = value; } }

        internal void Arrange(int axis)
        {
            List<RectTransform> children = rectChildren;
            Rect r = rectTransform.rect;
            Vector2 inner = new Vector2(r.width - m_Padding.horizontal, r.height - m_Padding.vertical);
            Vector2 total = Preferred(axis, children) - new Vector2(m_Padding.horizontal, m_Padding.vertical);
            float along = axis == 0 ? m_Padding.left : m_Padding.top;
            along += Math.Max(0, inner[axis] - total[axis]) * AlignFactor(axis);
            bool expandCross = axis == 0 ? (m_ChildControlHeight && m_ChildForceExpandHeight) : (m_ChildControlWidth && m_ChildForceExpandWidth);
            foreach (RectTransform c in children)
            {
                Vector2 size = c.rect.size;
                if (expandCross) size[1 - axis] = inner[1 - axis];
                float cross = (axis == 0 ? m_Padding.top : m_Padding.left) + (inner[1 - axis] - size[1 - axis]) * AlignFactor(1 - axis);
                if (axis == 0) Place(c, along, cross, size.x, size.y);
                else Place(c, cross, along, size.x, size.y);
                along += size[axis] + m_Spacing;
            }
        }

        internal Vector2 Preferred(int axis, List<RectTransform> children)
        {
            Vector2 s = Vector2.zero;
            foreach (RectTransform c in children)
            {
                Vector2 cs = c.rect.size;
                s[axis] += cs[axis];
                s[1 - axis] = Math.Max(s[1 - axis], cs[1 - axis]);
            }
            if (children.Count > 1) s[axis] += m_Spacing * (children.Count - 1);
            return s + new Vector2(m_Padding.horizontal, m_Padding.vertical);
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        internal override void Arrange() { Arrange(0); }
        internal override Vector2 Preferred() { return Preferred(0, rectChildren); }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        internal override void Arrange() { Arrange(1); }
        internal override Vector2 Preferred() { return Preferred(1, rectChildren); }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

        [SerializeField] protected Vector2 m_CellSize = new Vector2(100, 100);
        [SerializeField] protected Vector2 m_Spacing;
        [SerializeField] protected Constraint m_Constraint;
        [SerializeField] protected int m_ConstraintCount = 2;

        public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }
        public Vector2 spacing { get { return m_Spacing; } set { m_Spacing = value; } }
        public Constraint constraint { get { return m_Constraint; } set { m_Constraint = value; } }
        public int constraintCount { get { return m_ConstraintCount; } set { m_ConstraintCount = Math.Max(1, value); } }

        private int Columns(int count)
        {
            if (m_Constraint == Constraint.FixedColumnCount) return m_ConstraintCount;
            if (m_Constraint == Constraint.FixedRowCount) return Math.Max(1, (count + m_ConstraintCount - 1) / m_ConstraintCount);
            float width = rectTransform.rect.width - m_Padding.horizontal;
            return Math.Max(1, (int)Math.Floor((width + m_Spacing.x + 0.001f) / (m_CellSize.x + m_Spacing.x)));
        }

        internal override void Arrange()
        {
            List<RectTransform> children = rectChildren;
            int cols = Columns(children.Count);
            for (int i = 0; i < children.Count; i++)
            {
                Place(children[i], m_Padding.left + (i % cols) * (m_CellSize.x + m_Spacing.x),
                    m_Padding.top + (i / cols) * (m_CellSize.y + m_Spacing.y), m_CellSize.x, m_CellSize.y);
            }
        }

        internal override Vector2 Preferred()
        {
            int n = rectChildren.Count;
            int cols = Math.Min(Columns(n), Math.Max(1, n));
            int rows = n == 0 ? 0 : (n + cols - 1) / cols;
            return new Vector2(m_Padding.horizontal + cols * m_CellSize.x + Math.Max(0, cols - 1) * m_Spacing.x,
                m_Padding.vertical + rows * m_CellSize.y + Math.Max(0, rows - 1) * m_Spacing.y);
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }

        [SerializeField] protected FitMode m_HorizontalFit;
        [SerializeField] protected FitMode m_VerticalFit;

        public FitMode horizontalFit { get { return m_HorizontalFit; } set { m_HorizontalFit = value; } }
        public FitMode verticalFit { get { return m_VerticalFit; } set { m_VerticalFit = value; } }
    }

    public class LayoutRebuilder
    {
        /// <summary>Children first (so their fitted sizes count), then the group's own placement and fitter.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot == null) return;
            foreach (Transform t in layoutRoot.m_children.ToArray())
            {
                if (t is RectTransform rt && t.m_gameObject.activeSelf) ForceRebuildLayoutImmediate(rt);
            }
            var group = layoutRoot.m_gameObject.Find<LayoutGroup>();
            var fitter = layoutRoot.m_gameObject.Find<ContentSizeFitter>();
            if (group != null && fitter != null)
            {
                Vector2 p = group.Preferred();
                if (fitter.horizontalFit != ContentSizeFitter.FitMode.Unconstrained) layoutRoot.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, p.x);
                if (fitter.verticalFit != ContentSizeFitter.FitMode.Unconstrained) layoutRoot.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, p.y);
            }
            if (group != null) group.Arrange();
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private float m_ScrollSensitivity = 1f;

        public RectTransform content
        {
            get
            {
                if (m_Content == null && m_gameObject != null && m_gameObject.m_placeholder)
                {
                    m_Content = (RectTransform)Placeholders.Child(m_gameObject, "Content").transform;
                }
                return m_Content;
            }
            set { m_Content = value; }
        }

        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public float scrollSensitivity { get { return m_ScrollSensitivity; } set { m_ScrollSensitivity = value; } }

        private RectTransform View { get { return m_Viewport != null ? m_Viewport : (RectTransform)transform; } }

        /// <summary>0 = left/bottom, 1 = right/top; moves the content within the view.</summary>
        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set { horizontalNormalizedPosition = value.x; verticalNormalizedPosition = value.y; }
        }

        public float horizontalNormalizedPosition { get { return GetNormalized(0); } set { SetNormalized(0, value); } }
        public float verticalNormalizedPosition { get { return GetNormalized(1); } set { SetNormalized(1, value); } }

        private float GetNormalized(int axis)
        {
            RectTransform c = content;
            if (c == null) return 0;
            float free = c.rect.size[axis] - View.rect.size[axis];
            if (free <= 0) return 0;
            float shift = -c.anchoredPosition[axis];
            return Mathf.Clamp01(axis == 0 ? shift / free : 1 + shift / free);
        }

        private void SetNormalized(int axis, float value)
        {
            RectTransform c = content;
            if (c == null) return;
            float free = Math.Max(0, c.rect.size[axis] - View.rect.size[axis]);
            Vector2 p = c.anchoredPosition;
            p[axis] = axis == 0 ? -value * free : (1 - value) * free;
            c.anchoredPosition = p;
        }

        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }
    }
}
