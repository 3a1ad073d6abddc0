namespace PridaVia
{
    /// <summary>
    /// Event ids of the common event bus. They are constants, so they can be passed as ushort keys.
    /// </summary>
    public class CommonEventId
    {
        /// <summary>Init request failed, retrying</summary>
        public const ushort HideLaunchPanel = 1001;
        public const ushort PreloadStart = 1002;
        /// <summary>BaseParams.FloatParam1 is the progress 0..100</summary>
        public const ushort PreloadProgress = 1003;
        public const ushort PreloadComplete = 1004;
        /// <summary>userData is the table name</summary>
        public const ushort LoadOneDataTableComplete = 1005;
        public const ushort LoadDataTableComplete = 1006;
        /// <summary>The account changed: nickname, images, VIP</summary>
        public const ushort UserSettingSuccess = 1007;
        /// <summary>MIDI device attached or detached, IntParam1 = 1 or 0</summary>
        public const ushort MidiCountChange = 3201;
    }
}
