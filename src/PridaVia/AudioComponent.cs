/*
 * Provides background-music and sound-effect playback by forwarding every call to an AudioManager
 * built on this transform in OnAwake, so no member works before OnAwake has run. Background music
 * can come from an asset entity, a name, a numeric id, a local name or a ready AudioClip. Effects
 * can come from a name or from a row of the Sys_Sound data table. ShutDown does nothing here.
 */
using UnityEngine;

namespace PridaVia
{
    public class AudioComponent : ADBaseComponent
    {
        [Header("本地特效声音路径")]
        public string LocalEfAudioPath;

        private AudioManager mAudioManager;

        protected override void OnAwake()
        {
            base.OnAwake();
            mAudioManager = new AudioManager(this.transform);
        }

        public override void ShutDown()
        {
        }

        public bool IsBgPlaying => mAudioManager.IsBgPlaying;

        public float BgTime => mAudioManager.BgTime;

        public float BgProgress => mAudioManager.BgProgress;

        public float Length => mAudioManager.Length;

        public float LeftTime => mAudioManager.LeftTime;

        public void SetBgMute(bool value)
        {
            this.mAudioManager.SetBgMute(value);
        }

        public void SetPitch(float value)
        {
            this.mAudioManager.SetPitch(value);
        }

        public void SetEfMute(bool value)
        {
            mAudioManager.SetEfMute(value);
        }

        public void PlayBGM(AssetEntity entity, float volume = 1)
        {
            mAudioManager.PlayAudioBackGround(entity, volume);
        }

        public void PlayBGM(AudioClip clip, float volume = 1, bool loop = false)
        {
            mAudioManager.PlayBGM(clip, volume, loop);
        }

        public void PauseBGM()
        {
            this.mAudioManager.Pause();
        }

        /// <summary>
        /// This parameterless overload forwards to Play, the counterpart of the Pause that PauseBGM
        /// calls.
        /// </summary>
        public void PlayBGM()
        {
            this.mAudioManager.Play();
        }

        public bool IsEnd()
        {
            return mAudioManager.IsEnd();
        }

        public void PlayBGM(string name, float volume = 1)
        {
            mAudioManager.PlayAudioBackGround(name, volume);
        }

        public void PlayLocalBGM(string name, float volume = 1)
        {
            mAudioManager.PlayLocalBGM(name, volume);
        }

        public void PlayBGM(int id, float volume = 1)
        {
            // Ids are used as names in text form, so PlayBGM(7) plays the same background as
            // PlayBGM("7").
            PlayBGM(id.ToString(), volume);
        }

        public void StopBGM()
        {
            mAudioManager.StopBGM();
        }

        public void SetNull()
        {
            mAudioManager.SetNull();
        }

        public void PlayEFM(string name, Vector3 pos, bool is3D = false, float volume = 1)
        {
            mAudioManager.PlayAudioEffect(name, pos, is3D, volume);
        }

        public void PlayEFM(string name)
        {
            // Defaults: origin position, 2D, full volume.
            mAudioManager.PlayAudioEffect(name, Vector3.zero, false, 1);
        }

        public void StopAllAudio()
        {
            mAudioManager.StopAllAudio();
        }

        public void PlayEFM(int id)
        {
            // The data-table row supplies the name, volume and 3D flag; Is3D equal to 1 means 3D,
            // and any other value means 2D.
            Sys_SoundEntity sound = GameEntry.DataTable.DataTableManager.Sys_Sound.Get(id);
            mAudioManager.PlayAudioEffect(sound.Name, Vector3.zero, sound.Is3D == 1, sound.Volume);
        }
    }
}
