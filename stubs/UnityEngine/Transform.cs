// Stand-in for the Unity engine (part: Transform and RectTransform): hierarchy, world/local space, rect layout math.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform m_parent;
        [NonSerialized] internal List<Transform> m_children = new List<Transform>();
        internal Vector3 m_localPosition;
        internal Quaternion m_localRotation = Quaternion.identity;
        internal Vector3 m_localScale = Vector3.one;

        internal Transform() { }

        public Transform parent
        {
            get { return m_parent; }
            set { SetParent(value, true); }
        }

        public int childCount { get { return m_children.Count; } }

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= m_children.Count) throw new UnityException("Transform child out of bounds");
            return m_children[index];
        }

        public IEnumerator GetEnumerator() { return new List<Transform>(m_children).GetEnumerator(); }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, m_parent)) return;
            for (Transform t = p; t != null; t = t.m_parent)
            {
                if (ReferenceEquals(t, this))
                {
                    Debug.LogError("SetParent: a transform cannot be its own ancestor");
                    return;
                }
            }
            Vector3 wp = position;
            Quaternion wr = rotation;
            Vector3 ws = lossyScale;
            AttachTo(p);
            if (worldPositionStays)
            {
                rotation = wr;
                localScale = p == null ? ws : Vector3.SafeDivide(ws, p.lossyScale);
                position = wp;
            }
            // Only the active state is refreshed after a parent change. Unlike Unity, no
            // OnTransformParentChanged or OnTransformChildrenChanged message is sent.
            m_gameObject.UpdateActiveState();
        }

        /// <summary>Moves into the new parent's child list (last) without touching local values or messages.</summary>
        internal void AttachTo(Transform p)
        {
            if (m_parent != null) m_parent.m_children.Remove(this);
            else Runtime.SceneRoots.Remove(m_gameObject);
            m_parent = p;
            if (p != null)
            {
                p.m_children.Add(this);
                if (m_gameObject.m_inScene != p.m_gameObject.m_inScene) m_gameObject.SetInScene(p.m_gameObject.m_inScene);
            }
            else if (m_gameObject.m_inScene)
            {
                Runtime.SceneRoots.Add(m_gameObject);
            }
        }

        internal virtual Vector3 GetLocalPosition() { return m_localPosition; }
        internal virtual void SetLocalPosition(Vector3 v) { m_localPosition = v; }

        public Vector3 localPosition
        {
            get { return GetLocalPosition(); }
            set { SetLocalPosition(value); }
        }

        public Quaternion localRotation
        {
            get { return m_localRotation; }
            set { m_localRotation = value; }
        }

        public Vector3 localScale
        {
            get { return m_localScale; }
            set { m_localScale = value; }
        }

        public Vector3 position
        {
            get { return m_parent == null ? localPosition : m_parent.TransformPoint(localPosition); }
            set { localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
            set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }

        public Vector3 lossyScale
        {
            get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            for (Transform t = this; t != null; t = t.m_parent)
            {
                p = t.m_localRotation * Vector3.Scale(t.m_localScale, p) + t.localPosition;
            }
            return p;
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            if (m_parent != null) p = m_parent.InverseTransformPoint(p);
            return Vector3.SafeDivide(Quaternion.Inverse(m_localRotation) * (p - localPosition), m_localScale);
        }
    }

    public sealed class RectTransform : Transform
    {
        public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }
        public enum Axis { Horizontal = 0, Vertical = 1 }

        private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 m_AnchoredPosition;
        private Vector2 m_SizeDelta = new Vector2(100f, 100f);
        private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        internal RectTransform() { }

        public Vector2 anchorMin { get { return m_AnchorMin; } set { m_AnchorMin = value; } }
        public Vector2 anchorMax { get { return m_AnchorMax; } set { m_AnchorMax = value; } }
        public Vector2 anchoredPosition { get { return m_AnchoredPosition; } set { m_AnchoredPosition = value; } }
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }

        public Vector2 offsetMin
        {
            get { return m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                m_SizeDelta -= offset;
                m_AnchoredPosition += Vector2.Scale(offset, Vector2.one - m_Pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return m_AnchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                m_SizeDelta += offset;
                m_AnchoredPosition += Vector2.Scale(offset, m_Pivot);
            }
        }

        /// <summary>A root object with a Canvas is the screen; otherwise size = parent size × anchor span + sizeDelta.</summary>
        public Rect rect
        {
            get
            {
                Vector2 size;
                // A root canvas takes the raw screen size here, whatever its render mode or scale
                // factor. In Unity, a scaled or world-space canvas gets a different size.
                if (IsRootCanvas)
                {
                    size = new Vector2(Screen.width, Screen.height);
                }
                else
                {
                    size = Vector2.Scale(ParentRect.size, m_AnchorMax - m_AnchorMin) + m_SizeDelta;
                }
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        /// <summary>Has a Canvas and no Canvas above it.</summary>
        private bool IsRootCanvas
        {
            get
            {
                if (m_gameObject == null || m_gameObject.FindComponent(typeof(Canvas)) == null) return false;
                for (Transform t = m_parent; t != null; t = t.m_parent)
                {
                    if (t.m_gameObject.FindComponent(typeof(Canvas)) != null) return false;
                }
                return true;
            }
        }

        private Rect ParentRect
        {
            get { return m_parent is RectTransform p ? p.rect : new Rect(0, 0, 0, 0); }
        }

        private Vector2 AnchorReference
        {
            get
            {
                Rect pr = ParentRect;
                Vector2 a0 = pr.min + Vector2.Scale(m_AnchorMin, pr.size);
                Vector2 a1 = pr.min + Vector2.Scale(m_AnchorMax, pr.size);
                return a0 + Vector2.Scale(a1 - a0, m_Pivot);
            }
        }

        internal override Vector3 GetLocalPosition()
        {
            Vector2 p = AnchorReference + m_AnchoredPosition;
            return new Vector3(p.x, p.y, m_localPosition.z);
        }

        internal override void SetLocalPosition(Vector3 v)
        {
            m_AnchoredPosition = (Vector2)v - AnchorReference;
            m_localPosition = new Vector3(0, 0, v.z);
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            Vector2 s = m_SizeDelta;
            s[i] = size - ParentRect.size[i] * (m_AnchorMax[i] - m_AnchorMin[i]);
            m_SizeDelta = s;
        }

        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            int axis = (edge == Edge.Top || edge == Edge.Bottom) ? 1 : 0;
            bool end = edge == Edge.Top || edge == Edge.Right;
            float anchor = end ? 1 : 0;
            Vector2 a = m_AnchorMin; a[axis] = anchor; m_AnchorMin = a;
            a = m_AnchorMax; a[axis] = anchor; m_AnchorMax = a;
            Vector2 s = m_SizeDelta; s[axis] = size; m_SizeDelta = s;
            Vector2 p = m_AnchoredPosition;
            p[axis] = end ? -inset - size * (1 - m_Pivot[axis]) : inset + size * m_Pivot[axis];
            m_AnchoredPosition = p;
        }
    }
}
