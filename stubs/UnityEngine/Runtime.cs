// Stand-in for the Unity engine (part: runtime internals): scene lists, messages by reflection, activation,
// deferred Start and Destroy, the coroutine scheduler.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Runtime
    {
        internal static readonly List<GameObject> SceneRoots = new List<GameObject>();
        internal static readonly List<Object> PendingDestroys = new List<Object>();
        internal static readonly List<MonoBehaviour> PendingStarts = new List<MonoBehaviour>();
        /// <summary>Awoken behaviours, in the order they woke: the Update order.</summary>
        internal static readonly List<MonoBehaviour> Live = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        /// <summary>Number of the frame in progress, or of the last one between frames.</summary>
        internal static int Frame;
        internal static bool InFrame;
        internal static bool PastEndOfFrame;

        private static readonly Dictionary<(Type, string), MethodInfo> s_messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>The most-derived parameterless method of that name, any visibility, walking base types.</summary>
        internal static MethodInfo FindMessage(Type type, string name)
        {
            if (s_messages.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            }
            s_messages[(type, name)] = m;
            return m;
        }

        internal static object Send(MonoBehaviour mb, string name)
        {
            MethodInfo m = FindMessage(mb.GetType(), name);
            if (m == null) return null;
            try
            {
                return m.Invoke(mb, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return null;
        }

        internal static IEnumerable<GameObject> AllSceneObjects()
        {
            var stack = new Stack<GameObject>();
            for (int i = SceneRoots.Count - 1; i >= 0; i--) stack.Push(SceneRoots[i]);
            while (stack.Count > 0)
            {
                GameObject go = stack.Pop();
                if (go.m_destroyed) continue;
                yield return go;
                List<Transform> ch = go.transform.m_children;
                for (int i = ch.Count - 1; i >= 0; i--) stack.Push(ch[i].m_gameObject);
            }
        }

        internal static void Activate(GameObject go)
        {
            go.m_activeCached = true;
            foreach (Component c in go.m_components.ToArray())
            {
                if (!go.m_activeCached) return;
                if (c is Behaviour b && !b.m_destroyed) EnableBehaviour(b);
            }
            foreach (Transform child in go.transform.m_children.ToArray())
            {
                if (!go.m_activeCached) return;
                if (ReferenceEquals(child.m_parent, go.transform)) child.m_gameObject.UpdateActiveState();
            }
        }

        internal static void Deactivate(GameObject go)
        {
            go.m_activeCached = false;
            foreach (Component c in go.m_components.ToArray())
            {
                if (c is Behaviour b) DisableBehaviour(b, true);
            }
            foreach (Transform child in go.transform.m_children.ToArray())
            {
                if (child.m_gameObject.m_activeCached) Deactivate(child.m_gameObject);
            }
        }

        /// <summary>Awake (once), then OnEnable if enabled; Start is queued for the next frame.</summary>
        internal static void EnableBehaviour(Behaviour b)
        {
            var mb = b as MonoBehaviour;
            if (!b.m_awoken)
            {
                b.m_awoken = true;
                if (mb != null)
                {
                    Live.Add(mb);
                    Send(mb, "Awake");
                }
            }
            if (b.m_destroyed || !b.m_gameObject.m_activeCached || !b.enabled || b.m_enabledCalled) return;
            b.m_enabledCalled = true;
            if (mb == null) return;
            Send(mb, "OnEnable");
            if (!mb.m_started && !mb.m_startQueued)
            {
                mb.m_startQueued = true;
                PendingStarts.Add(mb);
            }
        }

        internal static void DisableBehaviour(Behaviour b, bool stopCoroutines)
        {
            if (stopCoroutines && b is MonoBehaviour owner) StopCoroutines(owner);
            if (!b.m_enabledCalled) return;
            b.m_enabledCalled = false;
            b.OnEngineDisable();
            if (b is MonoBehaviour mb) Send(mb, "OnDisable");
        }

        internal static void RunStarts()
        {
            for (int guard = 0; PendingStarts.Count > 0 && guard < 16; guard++)
            {
                MonoBehaviour[] list = PendingStarts.ToArray();
                PendingStarts.Clear();
                foreach (MonoBehaviour mb in list)
                {
                    mb.m_startQueued = false;
                    if (mb.m_destroyed || mb.m_started || !mb.m_enabledCalled) continue;
                    mb.m_started = true;
                    if (Send(mb, "Start") is IEnumerator e) mb.StartCoroutine(e);
                }
            }
        }

        internal static void RunMessage(string name)
        {
            foreach (MonoBehaviour mb in Live.ToArray())
            {
                if (mb.m_destroyed || !mb.m_started || !mb.m_enabledCalled) continue;
                if (FindMessage(mb.GetType(), name) != null) Send(mb, name);
            }
        }

        internal static void ProcessDestroys()
        {
            for (int guard = 0; PendingDestroys.Count > 0 && guard < 32; guard++)
            {
                Object[] list = PendingDestroys.ToArray();
                PendingDestroys.Clear();
                foreach (Object o in list) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o.m_destroyed) return;
            if (o is GameObject go)
            {
                if (go.m_activeCached) Deactivate(go);
                Transform t = go.transform;
                if (t.m_parent != null) t.m_parent.m_children.Remove(t);
                else SceneRoots.Remove(go);
                DestroyTree(go);
            }
            else if (o is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (o is Component c)
            {
                if (c is Behaviour b)
                {
                    DisableBehaviour(b, true);
                    if (b.m_awoken && b is MonoBehaviour mb)
                    {
                        Send(mb, "OnDestroy");
                        Live.Remove(mb);
                    }
                }
                c.m_gameObject?.m_components.Remove(c);
                c.m_destroyed = true;
            }
            else
            {
                o.m_destroyed = true;
            }
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.m_awoken && !mb.m_destroyed) Send(mb, "OnDestroy");
            }
            foreach (Transform child in go.transform.m_children.ToArray()) DestroyTree(child.m_gameObject);
            foreach (Component c in go.m_components)
            {
                c.m_destroyed = true;
                if (c is MonoBehaviour mb)
                {
                    StopCoroutines(mb);
                    Live.Remove(mb);
                }
            }
            go.m_destroyed = true;
        }

        /// <summary>Application.Quit: OnApplicationQuit on every behaviour, then every object is destroyed.</summary>
        internal static void Shutdown()
        {
            foreach (MonoBehaviour mb in Live.ToArray())
            {
                if (!mb.m_destroyed) Send(mb, "OnApplicationQuit");
            }
            foreach (GameObject root in SceneRoots.ToArray()) DestroyNow(root);
            ProcessDestroys();
            // The scheduler lists and the quit request are cleared here, and the process goes on
            // running, whereas in Unity quitting ends the player.
            PendingStarts.Clear();
            Coroutines.Clear();
            Application.s_quitRequested = false;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in Coroutines)
            {
                if (ReferenceEquals(co.m_owner, owner)) co.m_done = true;
            }
        }

        /// <summary>Runs a coroutine until its next yield and records what it waits for.</summary>
        internal static void Step(Coroutine co)
        {
            while (!co.m_done)
            {
                IEnumerator top = co.m_stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.m_done = true;
                    return;
                }
                if (co.m_done) return;
                if (!moved)
                {
                    co.m_stack.Pop();
                    if (co.m_stack.Count == 0) co.m_done = true;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    co.m_stack.Push(nested);
                    continue;
                }
                co.m_readyFrame = Frame + 1;
                co.m_resumeTime = -1;
                co.m_endOfFrame = false;
                co.m_waitFor = null;
                co.m_waitInstr = null;
                switch (y)
                {
                    case WaitForSeconds w:
                        co.m_resumeTime = Time.s_time + w.m_Seconds;
                        break;
                    case WaitForEndOfFrame _:
                        co.m_endOfFrame = true;
                        if (InFrame && !PastEndOfFrame) co.m_readyFrame = Frame;
                        break;
                    case Coroutine c:
                        co.m_waitFor = c;
                        break;
                    case YieldInstruction yi:
                        co.m_waitInstr = yi;
                        break;
                }
                return;
            }
        }

        internal static void TickCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in Coroutines.ToArray())
            {
                if (co.m_done || co.m_endOfFrame != endOfFrame || Frame < co.m_readyFrame) continue;
                if (co.m_owner.m_destroyed || !co.m_owner.m_gameObject.m_activeCached)
                {
                    co.m_done = true;
                    continue;
                }
                if (co.m_resumeTime >= 0 && Time.s_time < co.m_resumeTime) continue;
                if (co.m_waitFor != null && !co.m_waitFor.m_done) continue;
                if (co.m_waitInstr != null)
                {
                    bool wait;
                    try
                    {
                        wait = co.m_waitInstr.keepWaiting;
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        wait = false;
                    }
                    if (wait) continue;
                }
                Step(co);
            }
            Coroutines.RemoveAll(c => c.m_done);
        }
    }
}
