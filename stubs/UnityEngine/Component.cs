// Stand-in for the Unity engine (part: Component and Behaviour).
using System;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject m_gameObject;

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject != null ? m_gameObject.transform : null; } }

        public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
        public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
    }

    public class Behaviour : Component
    {
        private bool m_Enabled = true;
        [NonSerialized] internal bool m_awoken;
        /// <summary>OnEnable was sent and OnDisable not yet: Unity's isActiveAndEnabled.</summary>
        [NonSerialized] internal bool m_enabledCalled;
        [NonSerialized] internal bool m_started;
        [NonSerialized] internal bool m_startQueued;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (m_gameObject == null || !m_gameObject.m_activeCached) return;
                if (value) Runtime.EnableBehaviour(this);
                else Runtime.DisableBehaviour(this, false);
            }
        }

        public bool isActiveAndEnabled { get { return m_enabledCalled; } }

        /// <summary>Engine-side reaction to being disabled (an AudioSource stops).</summary>
        internal virtual void OnEngineDisable() { }
    }
}
