namespace PridaVia
{
    /// <summary>
    /// Event ids of the Bluetooth event bus: the first byte of the device's notification. They are
    /// constants, so they can be passed as ushort keys.
    /// </summary>
    public class BluetoothEventId
    {
        /// <summary>Metronome setting report: meter, note, bpm</summary>
        public const ushort MetronomeSetting = 0xCF;
        /// <summary>Metronome control: stop or start</summary>
        public const ushort MetronomeCtrl = 0xD0;
    }
}
