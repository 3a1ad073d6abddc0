// Stand-in for the Unity engine (part: UnityEngine.UI layout): layout groups, ContentSizeFitter, LayoutRebuilder,
// ScrollRect. Layout is applied when LayoutRebuilder.ForceRebuildLayoutImmediate is called; children keep their
// own sizes (there are no preferred sizes), only positions are set, plus the cross size when force-expanded.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    /// <summary>
    /// Sizes a group as the sum of its active children along its axis, the largest child across it,
    /// spacing between neighbours and padding: widths 100 and 50, spacing 10 and padding 5 on each
    /// side give 170.
    /// </summary>
    [Serializable]
    public class RectOffset
    {
        public int left;
        public int right;
        public int top;
        public int bottom;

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

        internal void Arrange(int axis)
        {
            List<RectTransform> children = rectChildren;
            Rect r = rectTransform.rect;
            Vector2 inner = new Vector2(r.width - m_Padding.horizontal, r.height - m_Padding.vertical);
            Vector2 total = Preferred(axis, children) - new Vector2(m_Padding.horizontal, m_Padding.vertical);
            float along = axis == 0 ? m_Padding.left : m_Padding.top;
            // Surplus space is clamped at zero here, so children that overflow start at the
            // padding edge whatever the alignment; Unity lets the surplus go negative, so a
            // centred row that overflows extends past both sides.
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
            // MinSize fits to the preferred size here, as no minimum sizes exist, and a fitter on
            // an object with no layout group does nothing, whereas Unity's fitter also sizes from
            // other layout elements such as Text.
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

        public float scrollSensitivity { get { return m_ScrollSensitivity; } set { m_ScrollSensitivity = value; } }

        /// <summary>
        /// Drag handlers are empty here, so dragging never moves the content, unlike Unity.
        /// </summary>
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }
    }
}
