// Stand-in for the Unity engine (part: MonoBehaviour, coroutines and yield instructions).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
        /// <summary>Hook for plug-in stand-ins: the coroutine resumes once this turns false (checked each frame).</summary>
        public virtual bool keepWaiting { get { return false; } }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        internal virtual bool Done { get { return true; } }
        public bool isDone { get { return Done; } }
        public override bool keepWaiting { get { return !Done; } }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object m_asset;
        public Object asset { get { return m_asset; } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_owner;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal bool m_done;
        internal int m_readyFrame;
        internal float m_resumeTime = -1;
        internal bool m_endOfFrame;
        internal Coroutine m_waitFor;
        internal YieldInstruction m_waitInstr;

        /// <summary>
        /// In Unity, keepWaiting belongs to CustomYieldInstruction and a Coroutine exposes no such
        /// property, but in this stub it stays true until the coroutine has ended.
        /// </summary>
        public override bool keepWaiting { get { return !m_done; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) return null;
            if (m_gameObject == null || !m_gameObject.m_activeCached)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_owner = this };
            co.m_stack.Push(routine);
            Runtime.Coroutines.Add(co);
            Runtime.Step(co);
            return co;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && ReferenceEquals(routine.m_owner, this)) routine.m_done = true;
        }

        public void StopAllCoroutines() { Runtime.StopCoroutines(this); }
    }
}
