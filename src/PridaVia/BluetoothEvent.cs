using System;
using System.Collections.Generic;

namespace PridaVia
{
    /// <summary>
    /// Event bus of the Bluetooth device's notifications; the key is the first byte of the
    /// notification.
    /// </summary>
    public class BluetoothEvent : IDisposable
    {
        public delegate void OnActionHandler(byte[] buffer);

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

        public void RemoveEventListener(ushort key, OnActionHandler handler)
        {
            List<OnActionHandler> list;
            if (mHandlers.TryGetValue(key, out list))
            {
                list.Remove(handler);
            }
        }

        public void Dispatch(ushort key, byte[] buffer = null)
        {
            List<OnActionHandler> list;
            if (mHandlers.TryGetValue(key, out list))
            {
                foreach (OnActionHandler handler in list.ToArray())
                {
                    handler(buffer);
                }
            }
        }

        public void Dispose()
        {
            mHandlers.Clear();
        }
    }
}
