using System;
using System.Collections.Generic;

namespace PridaVia
{
    /// <summary>
    /// Event bus of the game-server socket's messages, keyed by proto code.
    /// </summary>
    public class SocketEvent : IDisposable
    {
        public delegate void OnSocketActionHandler(byte[] buffer);

        private readonly Dictionary<ushort, List<OnSocketActionHandler>> mHandlers = new Dictionary<ushort, List<OnSocketActionHandler>>();

        public void AddEventListener(ushort protoCode, OnSocketActionHandler handler)
        {
            List<OnSocketActionHandler> list;
            if (!mHandlers.TryGetValue(protoCode, out list))
            {
                list = new List<OnSocketActionHandler>();
                mHandlers[protoCode] = list;
            }
            list.Add(handler);
        }

        public void RemoveEventListener(ushort protoCode, OnSocketActionHandler handler)
        {
            List<OnSocketActionHandler> list;
            if (mHandlers.TryGetValue(protoCode, out list))
            {
                list.Remove(handler);
            }
        }

        public void Dispose()
        {
            mHandlers.Clear();
        }
    }
}
