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
        /// <summary>MIDI note on, IntParam1..3 = channel, note, velocity; taps are raised as it too</summary>
        public const ushort Eve_OnMidiEventNoteOn = 3202;
        /// <summary>Round counters changed</summary>
        public const ushort Eve_OnUpdatePerfectCount = 2008;
        public const ushort Eve_OnUpdateGoodCount = 2009;
        public const ushort Eve_OnUpdateMissCount = 2010;
        public const ushort Eve_OnUpdateSongTime = 2013;
        public const ushort Eve_UpdataeMainData = 2015;
        public const ushort Eve_OnUpdateNormalCount = 2016;
        public const ushort Eve_OnUpdateScore = 2019;
        /// <summary>A help question was shown, IntParam1 = its FAQId</summary>
        public const ushort HelpSelect = 2020;
        /// <summary>A ranking category was chosen, IntParam1 = RankSelectId</summary>
        public const ushort RankSelect = 2021;
        /// <summary>A ranking tab was chosen, IntParam1 = its 1-based tab number</summary>
        public const ushort RankTabSelect = 2022;
        public const ushort Eve_ErrorCount = 2023;
        /// <summary>A round ended: the song lists refresh</summary>
        public const ushort OnRefreshMyNoteSong = 1101;
        /// <summary>A lesson was selected, IntParam1 = courseId</summary>
        public const ushort CourseSelect = 1102;
        /// <summary>A song started (no view raises it)</summary>
        public const ushort SongStart = 1103;
        /// <summary>Scene loading progress, a VarFloat</summary>
        public const ushort OnLoadingProgressChange = 1104;
    }
}
