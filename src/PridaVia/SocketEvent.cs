namespace PridaVia
{
    /// <summary>
    /// Event bus of the game-server socket's messages, keyed by proto code.
    /// </summary>
    public class SocketEvent : EventBase<SocketEvent.OnSocketActionHandler>
    {
        public delegate void OnSocketActionHandler(byte[] buffer);

        public void AddEventListener(ushort protoCode, OnSocketActionHandler handler)
        {
            Add(protoCode, handler);
        }

        public void RemoveEventListener(ushort protoCode, OnSocketActionHandler handler)
        {
            Remove(protoCode, handler);
        }
    }
}
