using System;

namespace PridaVia
{
    /// <summary>
    /// One state of a finite state machine; the machine calls the hooks as it enters, updates and
    /// leaves the state.
    /// </summary>
    public abstract class FsmState<T> where T : class
    {
        public Fsm<T> CurrFsm { get; internal set; }

        public virtual void OnEnter()
        {
        }

        public virtual void OnUpdate()
        {
        }

        public virtual void OnLeave()
        {
        }

        public virtual void OnDestroy()
        {
        }
    }

    /// <summary>
    /// Base of every machine, so the manager can keep machines of any owner type.
    /// </summary>
    public abstract class FsmBase
    {
        public int FsmId { get; private set; }

        protected FsmBase(int fsmId)
        {
            FsmId = fsmId;
        }

        public abstract void ShutDown();
    }

    /// <summary>
    /// A machine over an array of states; the state index is the byte value of the state enum.
    /// </summary>
    public class Fsm<T> : FsmBase where T : class
    {
        private FsmState<T>[] mStates;

        public T Owner { get; private set; }

        public byte CurrStateType { get; private set; }

        public FsmState<T> CurrState { get; private set; }

        public Fsm(int fsmId, T owner, FsmState<T>[] states) : base(fsmId)
        {
            Owner = owner;
            mStates = states;
            foreach (FsmState<T> state in states)
            {
                state.CurrFsm = this;
            }
        }

        public void ChangeState(byte newState)
        {
            if (CurrState != null)
            {
                CurrState.OnLeave();
            }
            CurrStateType = newState;
            CurrState = mStates[newState];
            CurrState.OnEnter();
        }

        public void OnUpdate()
        {
            if (CurrState != null)
            {
                CurrState.OnUpdate();
            }
        }

        public override void ShutDown()
        {
            if (CurrState != null)
            {
                CurrState.OnLeave();
            }
            foreach (FsmState<T> state in mStates)
            {
                state.OnDestroy();
            }
        }
    }
}
