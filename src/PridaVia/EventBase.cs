using System;
using System.Collections.Generic;

namespace PridaVia
{
    /// <summary>
    /// The listeners of an event bus by key. Dispatching runs over a copy of the listeners,
    /// because handlers remove listeners, for example when they close their own form.
    /// </summary>
    public abstract class EventBase<THandler> : IDisposable where THandler : Delegate
    {
        private Dictionary<ushort, List<THandler>> mHandlers = new Dictionary<ushort, List<THandler>>();

        protected void Add(ushort key, THandler handler)
        {
            List<THandler> list;
            if (!mHandlers.TryGetValue(key, out list))
            {
                list = new List<THandler>();
                mHandlers[key] = list;
            }
            list.Add(handler);
        }

        protected void Remove(ushort key, THandler handler)
        {
            List<THandler> list;
            if (mHandlers.TryGetValue(key, out list))
            {
                list.Remove(handler);
            }
        }

        protected THandler[] Handlers(ushort key)
        {
            List<THandler> list;
            return mHandlers.TryGetValue(key, out list) ? list.ToArray() : Array.Empty<THandler>();
        }

        public void Dispose()
        {
            mHandlers.Clear();
        }
    }
}
