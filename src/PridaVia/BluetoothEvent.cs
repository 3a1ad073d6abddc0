namespace PridaVia
{
    /// <summary>
    /// Event bus of the Bluetooth device's notifications; the key is the first byte of the
    /// notification.
    /// </summary>
    public class BluetoothEvent : EventBase<BluetoothEvent.OnActionHandler>
    {
        public delegate void OnActionHandler(byte[] buffer);

        public void AddEventListener(ushort key, OnActionHandler handler)
        {
            Add(key, handler);
        }

        public void RemoveEventListener(ushort key, OnActionHandler handler)
        {
            Remove(key, handler);
        }

        public void Dispatch(ushort key, byte[] buffer = null)
        {
            foreach (OnActionHandler handler in Handlers(key))
            {
                handler(buffer);
            }
        }
    }
}
