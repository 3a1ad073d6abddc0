using System.Collections.Generic;
using UnityEngine;

namespace PridaVia
{
    /// <summary>
    /// One background source and a source per effect, on objects under the given root. Clips are
    /// loaded from Resources: effects by name from ResourceComponent.AudioEfPath, background music
    /// by name from AudioBgPath, local music from AudioComponent.LocalEfAudioPath.
    /// </summary>
    public class AudioManager : ManagerBase
    {
        private Transform mRoot;
        private AudioSource mBgSource;
        private List<AudioSource> mEfSources = new List<AudioSource>();
        private bool mEfMute;
        private bool mBgPaused;

        public AudioManager(Transform root)
        {
            mRoot = root;
            GameObject go = new GameObject("BgAudio");
            go.transform.SetParent(root, false);
            mBgSource = go.AddComponent<AudioSource>();
        }

        public bool IsBgPlaying
        {
            get { return mBgSource.isPlaying; }
        }

        /// <summary>Current time of the background music in seconds</summary>
        public float BgTime
        {
            get { return mBgSource.time; }
        }

        /// <summary>0 to 100; back to 0 when a clip that does not loop ends</summary>
        public float BgProgress
        {
            get { return Length > 0 ? mBgSource.time / Length * 100f : 0; }
        }

        public float Length
        {
            get { return mBgSource.clip != null ? mBgSource.clip.length : 0; }
        }

        public float LeftTime
        {
            get { return Length - mBgSource.time; }
        }

        public void SetBgMute(bool value)
        {
            mBgSource.mute = value;
        }

        public void SetPitch(float value)
        {
            mBgSource.pitch = value;
        }

        public void SetEfMute(bool value)
        {
            mEfMute = value;
            foreach (AudioSource source in mEfSources)
            {
                source.mute = value;
            }
        }

        public void PlayAudioBackGround(AssetEntity entity, float volume)
        {
            PlayAudioBackGround(entity.Name, volume);
        }

        public void PlayAudioBackGround(string name, float volume)
        {
            GameEntry.Resource.LoadAsset<AudioClip>(ResourceCategory.AudioBg, name, (clip) =>
            {
                PlayBGM(clip, volume, true);
                Play();
            });
        }

        public void PlayLocalBGM(string name, float volume)
        {
            PlayBGM(Resources.Load<AudioClip>(GameEntry.Audio.LocalEfAudioPath + name), volume, true);
            Play();
        }

        /// <summary>
        /// Loads the clip at its start; Play starts it, so a round starts it after its count-in.
        /// </summary>
        public void PlayBGM(AudioClip clip, float volume, bool loop)
        {
            mBgSource.Stop();
            mBgPaused = false;
            mBgSource.clip = clip;
            mBgSource.volume = volume;
            mBgSource.loop = loop;
            mBgSource.time = 0;
        }

        public void Pause()
        {
            if (mBgSource.isPlaying)
            {
                mBgSource.Pause();
                mBgPaused = true;
            }
        }

        /// <summary>
        /// Resumes the paused clip, or starts the loaded one.
        /// </summary>
        public void Play()
        {
            if (mBgPaused)
            {
                mBgSource.UnPause();
            }
            else if (!mBgSource.isPlaying)
            {
                mBgSource.Play();
            }
            mBgPaused = false;
        }

        /// <summary>
        /// True when the background music is not playing and stands at its start.
        /// </summary>
        public bool IsEnd()
        {
            return !mBgSource.isPlaying && mBgSource.time == 0;
        }

        public void StopBGM()
        {
            mBgSource.Stop();
            mBgPaused = false;
        }

        /// <summary>
        /// Stops the background music and drops its clip.
        /// </summary>
        public void SetNull()
        {
            StopBGM();
            mBgSource.clip = null;
        }

        public void PlayAudioEffect(string name, Vector3 pos, bool is3D, float volume)
        {
            GameEntry.Resource.LoadAsset<AudioClip>(ResourceCategory.AudioEf, name, (clip) =>
            {
                AudioSource source = GetFreeEfSource();
                source.transform.position = pos;
                source.clip = clip;
                source.volume = volume;
                source.mute = mEfMute;
                source.Play();
            });
        }

        private AudioSource GetFreeEfSource()
        {
            foreach (AudioSource source in mEfSources)
            {
                if (!source.isPlaying)
                {
                    return source;
                }
            }
            GameObject go = new GameObject("EfAudio" + mEfSources.Count);
            go.transform.SetParent(mRoot, false);
            AudioSource newSource = go.AddComponent<AudioSource>();
            mEfSources.Add(newSource);
            return newSource;
        }

        public void StopAllAudio()
        {
            StopBGM();
            foreach (AudioSource source in mEfSources)
            {
                source.Stop();
            }
        }
    }
}
