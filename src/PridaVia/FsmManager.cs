/*
 * Keeps created state machines in a dictionary by id and shuts them down when they are destroyed
 * one at a time or all together on dispose.
 */
using System;
using System.Collections.Generic;

namespace PridaVia
{
    /// <summary>
    /// Keeps the machines by id.
    /// </summary>
    public class FsmManager : ManagerBase, IDisposable
    {
        private Dictionary<int, FsmBase> mFsmDict = new Dictionary<int, FsmBase>();

        public Fsm<T> Create<T>(int fsmId, T owner, FsmState<T>[] states) where T : class
        {
            Fsm<T> fsm = new Fsm<T>(fsmId, owner, states);
            // A repeated id replaces the stored machine; the replaced one is not shut down here.
            mFsmDict[fsmId] = fsm;
            return fsm;
        }

        public void DestroyFsm(int fsmId)
        {
            FsmBase fsm;
            if (mFsmDict.TryGetValue(fsmId, out fsm))
            {
                // ShutDown runs before removal, so the current state leaves and every state gets
                // OnDestroy; an unknown id does nothing.
                fsm.ShutDown();
                mFsmDict.Remove(fsmId);
            }
        }

        public void Dispose()
        {
            foreach (FsmBase fsm in mFsmDict.Values)
            {
                fsm.ShutDown();
            }
            mFsmDict.Clear();
        }
    }
}
