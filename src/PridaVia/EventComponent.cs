/*
 * Creates the common, Bluetooth and socket event buses when the component wakes and empties their
 * listener tables when it shuts down.
 */
namespace PridaVia
{
    /// <summary>
    /// Holds the event buses, created on wake.
    /// </summary>
    public class EventComponent : ADBaseComponent
    {
        public CommonEvent CommonEvent { get; private set; }

        public BluetoothEvent BluetoothEvent { get; private set; }

        public SocketEvent SocketEvent { get; private set; }

        protected override void OnAwake()
        {
            base.OnAwake();
            // The buses exist only after OnAwake has run; code that reads them earlier sees null.
            CommonEvent = new CommonEvent();
            BluetoothEvent = new BluetoothEvent();
            SocketEvent = new SocketEvent();
        }

        public override void ShutDown()
        {
            CommonEvent.Dispose();
            BluetoothEvent.Dispose();
            SocketEvent.Dispose();
        }
    }
}
