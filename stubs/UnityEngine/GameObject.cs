// Stand-in for the Unity engine (part: GameObject): components, active state, scene membership.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> m_components = new List<Component>();
        [NonSerialized] internal bool m_activeSelf = true;
        /// <summary>True while the object counts as active in the running scene (messages were sent).</summary>
        [NonSerialized] internal bool m_activeCached;
        /// <summary>False for prefab assets built by Resources: no messages run on them.</summary>
        [NonSerialized] internal bool m_inScene;
        /// <summary>Built from a placeholder prefab: GetComponent / GetComponentInChildren add what is missing.</summary>
        [NonSerialized] internal bool m_placeholder;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true, false) { }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(string name, bool inScene, bool rect)
        {
            m_name = name ?? "";
            m_inScene = inScene;
            Transform t = rect ? new RectTransform() : new Transform();
            t.m_gameObject = this;
            m_components.Add(t);
            if (inScene)
            {
                Runtime.SceneRoots.Add(this);
                m_activeCached = true;
            }
        }

        public Transform transform { get { return (Transform)m_components[0]; } }
        public bool activeSelf { get { return m_activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.m_parent)
                {
                    if (!t.m_gameObject.m_activeSelf) return false;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            m_activeSelf = value;
            UpdateActiveState();
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            if (typeof(RectTransform) == type) return EnsureRectTransform();
            if (typeof(Transform) == type) return transform;
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError("AddComponent: cannot add " + type.Name);
                return null;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                Type r = req.m_Type0;
                if (r != type && FindComponent(r) == null) AddComponent(r);
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = this;
            m_components.Add(c);
            if (c is AudioSource a) Audio.Sources.Add(a);
            if (m_activeCached && c is Behaviour b) Runtime.EnableBehaviour(b);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            Component c = FindComponent(type);
            // Unity's GetComponent returns null when the object has no such component, but in this
            // stub an object built from a placeholder prefab gets a new component of that type
            // added and returned.
            if (c == null && m_placeholder) c = AddMissing(type);
            return c;
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            Component c = FindInChildren(typeof(T), includeInactive);
            // Unity's GetComponentInChildren returns null when nothing matches, but for a
            // placeholder object this stub first searches inactive children too and then adds the
            // missing component to this object.
            if (c == null && m_placeholder) c = FindInChildren(typeof(T), true) ?? AddMissing(typeof(T));
            return (T)(object)c;
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            if (includeInactive || activeInHierarchy) CollectInChildren(this, includeInactive, list);
            return list.ToArray();
        }

        private static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.m_activeSelf) return;
            foreach (Component c in go.m_components)
            {
                if (c is T t) list.Add(t);
            }
            foreach (Transform child in go.transform.m_children) CollectInChildren(child.m_gameObject, includeInactive, list);
        }

        private Component AddMissing(Type type)
        {
            if (type.IsAbstract || type.IsInterface || !typeof(Component).IsAssignableFrom(type)) return null;
            if (type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour)) return null;
            Component c = AddComponent(type);
            if (c is MonoBehaviour && !Cloner.IsEngine(type)) Placeholders.Fill(this, c);
            return c;
        }

        /// <summary>Lookup without the placeholder rule, for the engine's own use.</summary>
        internal Component FindComponent(Type type)
        {
            foreach (Component c in m_components)
            {
                if (type.IsInstanceOfType(c) && !c.m_destroyed) return c;
            }
            return null;
        }

        internal T Find<T>() where T : Component { return (T)FindComponent(typeof(T)); }

        internal Component FindInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return null;
            var stack = new Stack<GameObject>();
            stack.Push(this);
            while (stack.Count > 0)
            {
                GameObject go = stack.Pop();
                if (!includeInactive && !go.m_activeSelf) continue;
                Component c = go.FindComponent(type);
                if (c != null) return c;
                List<Transform> ch = go.transform.m_children;
                for (int i = ch.Count - 1; i >= 0; i--) stack.Push(ch[i].m_gameObject);
            }
            return null;
        }

        internal RectTransform EnsureRectTransform()
        {
            if (transform is RectTransform rt) return rt;
            Transform old = transform;
            rt = new RectTransform();
            rt.m_gameObject = this;
            rt.m_parent = old.m_parent;
            rt.m_children.AddRange(old.m_children);
            foreach (Transform c in rt.m_children) c.m_parent = rt;
            if (old.m_parent != null) old.m_parent.m_children[old.m_parent.m_children.IndexOf(old)] = rt;
            rt.m_localRotation = old.m_localRotation;
            rt.m_localScale = old.m_localScale;
            rt.localPosition = old.m_localPosition;
            m_components[0] = rt;
            old.m_destroyed = true;
            return rt;
        }

        internal void SetInScene(bool value)
        {
            m_inScene = value;
            foreach (Transform c in transform.m_children) c.m_gameObject.SetInScene(value);
        }

        /// <summary>Sends Awake/OnEnable or OnDisable when the object's place in the running scene changed.</summary>
        internal void UpdateActiveState()
        {
            Transform p = transform.m_parent;
            bool want = m_inScene && m_activeSelf && (p == null || p.m_gameObject.m_activeCached);
            if (want == m_activeCached) return;
            if (want) Runtime.Activate(this);
            else Runtime.Deactivate(this);
        }
    }
}
