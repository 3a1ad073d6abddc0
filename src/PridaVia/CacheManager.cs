/*
 * Queues each request as a coroutine and starts queued ones on the scene's CacheComponent while
 * fewer than its limit are running. A coroutine either finds the file at its cache path or
 * downloads it there, then turns it into an object. It finishes through Done, which frees its slot
 * and starts the next waiting coroutine before calling back. A failed download calls back with
 * null and writes nothing.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using NAudio.Wave;
using UnityEngine;
using UnityEngine.Networking;

namespace PridaVia
{
    /// <summary>
    /// Downloads assets into the cache folders of CacheComponent, at most CacheRoutineCount at a
    /// time, and hands each one on as an AudioClip (AUDIO), a Sprite (THUMB) or the text (SCORE);
    /// a cached file is read from disk instead. Progress is reported from 0 to 1.
    /// </summary>
    public class CacheManager : ManagerBase
    {
        /// <summary>
        /// Coroutines not yet started, in request order.
        /// </summary>
        private Queue<IEnumerator> mWaiting = new Queue<IEnumerator>();
        /// <summary>
        /// Coroutines started and not yet finished; only Done lowers it.
        /// </summary>
        private int mRunning;

        public void CacheAsset(AssetEntity entity, BaseAction<float> onUpdate, BaseAction<object> onComplete)
        {
            mWaiting.Enqueue(Cache(entity, onUpdate, onComplete));
            RunNext();
        }

        private void RunNext()
        {
            CacheComponent component = Object.FindObjectOfType<CacheComponent>();
            // The CacheComponent's CacheRoutineCount caps the coroutines running at once. With a
            // cap of 2 and three queued, two start here, and the third starts when one of them
            // reaches Done.
            while (mWaiting.Count > 0 && mRunning < component.CacheRoutineCount)
            {
                mRunning++;
                component.StartCoroutine(mWaiting.Dequeue());
            }
        }

        private IEnumerator Cache(AssetEntity entity, BaseAction<float> onUpdate, BaseAction<object> onComplete)
        {
            CacheComponent component = Object.FindObjectOfType<CacheComponent>();
            string path;
            // CheckCache sets path whether or not the file is cached, and only a miss downloads.
            if (!component.CheckCache(entity, out path))
            {
                UnityWebRequest request = UnityWebRequest.Get(entity.Path);
                request.SendWebRequest();
                // Progress is reported once per frame while the download runs.
                while (!request.isDone)
                {
                    onUpdate?.Invoke(request.downloadProgress);
                    yield return null;
                }
                // On a network or HTTP error the slot is still freed through Done, so the queue
                // keeps moving.
                if (request.isNetworkError || request.isHttpError)
                {
                    GameEntry.LogError(entity.Path + " " + request.error);
                    Done(onComplete, null);
                    yield break;
                }
                // The folder is created first, since a FileStream does not create missing
                // directories.
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // FileMode.Create replaces any file already at the path.
                using (FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None, component.FlushSize))
                {
                    stream.Write(request.downloadHandler.data, 0, request.downloadHandler.data.Length);
                }
            }
            // A cache hit reports 1 at once, without earlier progress.
            onUpdate?.Invoke(1);
            Done(onComplete, Load(entity.Category, path));
        }

        private void Done(BaseAction<object> onComplete, object asset)
        {
            // The count drops and the queue advances before onComplete, so a callback that queues
            // another asset finds the slot free.
            mRunning--;
            RunNext();
            onComplete?.Invoke(asset);
        }

        private static object Load(AssetCategory category, string path)
        {
            switch (category)
            {
                case AssetCategory.THUMB:
                    // LoadImage resizes the texture to the image, so the 2x2 size does not last;
                    // the sprite's pivot is its centre.
                    Texture2D texture = new Texture2D(2, 2);
                    texture.LoadImage(File.ReadAllBytes(path));
                    return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one / 2);
                case AssetCategory.AUDIO:
                    // The MP3 is decoded to a WAV beside it, as the song loader does.
                    string wavPath = Path.ChangeExtension(path, ".wav");
                    using (Mp3FileReader reader = new Mp3FileReader(File.OpenRead(path)))
                    {
                        WaveFileWriter.CreateWaveFile(wavPath, reader);
                    }
                    UnityWebRequest request = UnityWebRequestMultimedia.GetAudioClip("file://" + wavPath, AudioType.WAV);
                    request.SendWebRequest();
                    return DownloadHandlerAudioClip.GetContent(request);
                default:
                    // Any other category, such as SCORE, gives the file's text.
                    return File.ReadAllText(path);
            }
        }
    }
}
