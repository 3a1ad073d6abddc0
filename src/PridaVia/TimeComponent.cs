/*
 * Holds the running TimeActions in a linked list and ticks each once a frame, removing those whose
 * OnUpdate returns false. TimeAction.Run adds itself through RegisterTimeAction, and the component
 * joins the game's update loop on awake and leaves it at shutdown.
 */
using System.Collections.Generic;

namespace PridaVia
{
    /// <summary>
    /// Ticks the running time actions every frame and drops them once they complete or stop.
    /// </summary>
    public class TimeComponent : ADBaseComponent, IUpdateComponent
    {
        private LinkedList<TimeAction> mTimeActions = new LinkedList<TimeAction>();

        protected override void OnAwake()
        {
            base.OnAwake();
            GameEntry.RegisterUpdateComponent(this);
        }

        public TimeAction CreateTimeAction()
        {
            return new TimeAction();
        }

        internal void RegisterTimeAction(TimeAction action)
        {
            mTimeActions.AddLast(action);
        }

        public void OnUpdate()
        {
            LinkedListNode<TimeAction> node = mTimeActions.First;
            while (node != null)
            {
                // Next is taken before the tick, so removing the current node does not break the
                // walk.
                LinkedListNode<TimeAction> next = node.Next;
                if (!node.Value.OnUpdate())
                {
                    mTimeActions.Remove(node);
                }
                node = next;
            }
        }

        public override void ShutDown()
        {
            GameEntry.RemoveUpdateComponent(this);
            mTimeActions.Clear();
        }
    }
}
