using System;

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

        /// <summary>
        /// The game's own version, compared with the server's.
        /// </summary>
        public string GameVersion
        {
            get { return GameEntry.Data.AppVersion; }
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
        }

        public void Dispose()
        {
        }
    }
}
