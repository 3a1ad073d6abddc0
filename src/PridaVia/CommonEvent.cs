using System;
using System.Collections.Generic;

namespace PridaVia
{
    /// <summary>
    /// The general event bus. Dispatch is synchronous and runs over a copy of the listeners,
    /// because handlers remove listeners, for example when they close their own form.
    /// </summary>
    public class CommonEvent : IDisposable
    {
        public delegate void OnActionHandler(object userData);

        private readonly Dictionary<ushort, List<OnActionHandler>> mHandlers = new Dictionary<ushort, List<OnActionHandler>>();

        public void AddEventListener(ushort key, OnActionHandler handler)
        {
            List<OnActionHandler> list;
            if (!mHandlers.TryGetValue(key, out list))
            {
                list = new List<OnActionHandler>();
                mHandlers[key] = list;
            }
            list.Add(handler);
        }

        public void RemoveEventListenr(ushort key, OnActionHandler handler)
        {
            List<OnActionHandler> list;
            if (mHandlers.TryGetValue(key, out list))
            {
                list.Remove(handler);
            }
        }

        public void Dispatch(ushort key, object userData = null)
        {
            List<OnActionHandler> list;
            if (mHandlers.TryGetValue(key, out list))
            {
                foreach (OnActionHandler handler in list.ToArray())
                {
                    handler(userData);
                }
            }
        }

        public void Dispose()
        {
            mHandlers.Clear();
        }
    }
}
