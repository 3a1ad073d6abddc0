// Stand-in for the Unity engine (part: audio): clips and sources keep a virtual playhead; no sound is played.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only some of Unity's AudioType members are defined here, and tracker formats such as MOD,
    /// IT, S3M and XM are missing.
    /// </summary>
    public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, MPEG = 13, OGGVORBIS = 14, WAV = 20 }

    public sealed class AudioClip : Object
    {
        internal AudioClip(string name, int samples, int channels, int frequency)
        {
            m_name = name;
            this.samples = samples;
            this.channels = channels;
            this.frequency = frequency;
        }

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

        /// <summary>A clip from a RIFF/WAVE file of PCM samples (samples per channel); null when it is not one.</summary>
        internal static AudioClip FromWav(string name, byte[] data)
        {
            if (data == null || data.Length < 12 || BitConverter.ToUInt32(data, 0) != 0x46464952 || BitConverter.ToUInt32(data, 8) != 0x45564157) return null;
            int channels = 0, frequency = 0, blockAlign = 0;
            for (int pos = 12; pos + 8 <= data.Length;)
            {
                uint id = BitConverter.ToUInt32(data, pos);
                int size = Math.Min(BitConverter.ToInt32(data, pos + 4), data.Length - pos - 8);
                if (size < 0) return null;
                if (id == 0x20746D66 && size >= 16) // "fmt ": format, channels, rate, byte rate, block align
                {
                    if (BitConverter.ToUInt16(data, pos + 8) != 1) return null;
                    channels = BitConverter.ToUInt16(data, pos + 10);
                    frequency = BitConverter.ToInt32(data, pos + 12);
                    blockAlign = BitConverter.ToUInt16(data, pos + 20);
                }
                else if (id == 0x61746164) // "data"
                {
                    return blockAlign > 0 ? new AudioClip(name, size / blockAlign, channels, frequency) : null;
                }
                pos += 8 + size + (size & 1);
            }
            return null;
        }
    }

    public class AudioBehaviour : Behaviour { }

    public sealed class AudioSource : AudioBehaviour
    {
        [System.NonSerialized] private bool m_playing;
        [System.NonSerialized] private bool m_paused;
        [System.NonSerialized] private float m_time;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool mute { get; set; }
        public bool loop { get; set; }
        public bool isPlaying { get { return m_playing; } }

        public float time
        {
            get { return m_time; }
            set { m_time = clip == null ? 0f : Mathf.Clamp(value, 0f, clip.length); }
        }

        /// <summary>Plays from the current time (0 after Stop or the end of the clip).</summary>
        public void Play()
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            m_playing = clip != null;
            m_paused = false;
        }

        public void Pause()
        {
            if (!m_playing) return;
            m_playing = false;
            m_paused = true;
        }

        public void UnPause()
        {
            if (!m_paused) return;
            m_paused = false;
            m_playing = true;
        }

        public void Stop()
        {
            m_playing = false;
            m_paused = false;
            m_time = 0f;
        }

        internal override void OnEngineDisable() { Stop(); }

        internal void Advance(float dt)
        {
            if (!m_playing) return;
            float len = clip == null ? 0f : clip.length;
            m_time += dt * pitch;
            if (m_time < len) return;
            if (loop && len > 0) m_time %= len;
            else Stop();
        }
    }

    internal static class Audio
    {
        internal static readonly List<AudioSource> Sources = new List<AudioSource>();

        internal static void Advance(float dt)
        {
            Sources.RemoveAll(s => s.m_destroyed);
            foreach (AudioSource s in Sources.ToArray()) s.Advance(dt);
        }
    }
}
