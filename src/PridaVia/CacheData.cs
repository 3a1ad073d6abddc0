using System;
using UnityEngine;

namespace PridaVia
{
    /// <summary>
    /// Session state of the running game.
    /// </summary>
    public class CacheData : IDisposable
    {
        public bool IsQuickLogin;
        public bool AppleLogOn;
        /// <summary>MIDI input delay in ms, -2000..2000</summary>
        public int MidiDelay;
        /// <summary>Playback speed</summary>
        public float Pitch = 1;
        /// <summary>Metronome setting on the drum</summary>
        public Meter Meter;
        public Note Note;
        public int Bpm;
        /// <summary>Whether the voice cues play</summary>
        public bool VoiceOn = SavedVoiceOn();

        /// <summary>The song being played and where it comes from</summary>
        public Course CurrCourseType;
        public MusicMode Mode;
        public MusicType CurrGameType;
        public int CourseLevelId;
        public int CourseId;
        public int MusicId;
        /// <summary>The challenge being played</summary>
        public int ChallengeId;
        public string MusicName;
        public string MidiFileUrl;
        public string MusicFileUrl;
        public NoteData CurrNoteData;
        public AudioClip CurrClip;
        /// <summary>A song is being started or played; song lists ignore clicks meanwhile</summary>
        public bool PlayingGame;
        public bool IsReturn;
        /// <summary>Seconds played, for the tips of UIGameTip</summary>
        public float CurrPlayTime;

        /// <summary>The score of the current round, by kind of round</summary>
        public ScoreData CurrentNormalModeData { get; private set; } = new ScoreData();
        public PersonScoreData CurrentPersonData { get; private set; } = new PersonScoreData();
        public PkScoreData CurrentPkData { get; private set; } = new PkScoreData();
        public HitNailScoreData CurrentHitNailData { get; private set; } = new HitNailScoreData();

        /// <summary>
        /// The game's own version, compared with the server's.
        /// </summary>
        public string GameVersion
        {
            get { return GameEntry.Data.AppVersion; }
        }

        /// <summary>
        /// The voice setting as UISoundSettingForm saves it ("True"/"False"); on until it is saved.
        /// </summary>
        private static bool SavedVoiceOn()
        {
            return PlayerPrefs.GetString(CommonConst.VoiceOn, "True") == "True";
        }

        /// <summary>
        /// Back to the state of a new session.
        /// </summary>
        public void Clear()
        {
            IsQuickLogin = false;
            AppleLogOn = false;
            MidiDelay = 0;
            Pitch = 1;
            Meter = default(Meter);
            Note = default(Note);
            Bpm = 0;
            VoiceOn = SavedVoiceOn();
            CurrCourseType = default(Course);
            Mode = default(MusicMode);
            CurrGameType = default(MusicType);
            CourseLevelId = CourseId = MusicId = ChallengeId = 0;
            MusicName = MidiFileUrl = MusicFileUrl = null;
            CurrNoteData = null;
            CurrClip = null;
            PlayingGame = IsReturn = false;
            CurrPlayTime = 0;
            CurrentNormalModeData.Reset();
            CurrentPersonData.Reset();
            CurrentPkData.Reset();
            CurrentHitNailData.Reset();
        }

        public void Dispose()
        {
        }
    }
}
