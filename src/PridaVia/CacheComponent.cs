/*
 * Maps asset names to remote URLs and to files under the app's persistent Cache folder, and hands
 * downloads to a CacheManager created in the constructor. The typed helpers build an AssetEntity
 * for a category and let CacheAsset fetch it. They then cast the result to an AudioClip, Sprite or
 * string, logging when it is null. Local checks and clearing use the same folder layout: one
 * lowercased folder per category, with files named after the asset plus a category extension.
 */
using System.IO;
using UnityEngine;

namespace PridaVia
{
    public class CacheComponent : ADBaseComponent
    {
        private CacheManager mCacheManager;

        [Header("写入磁盘的缓存大小(字节)")]
        public int FlushSize = 0x100000;

        [Header("缓存器数量")]
        public int CacheRoutineCount = 5;

        public CacheComponent()
        {
            mCacheManager = new CacheManager();
        }

        public override void ShutDown()
        {

        }

        public string CachePath
        {
            get { return Application.persistentDataPath + "/Cache"; }
        }

        public string GetCachePath(AssetCategory category, string name)
        {
            string extension = "";
            string folder = System.Enum.GetName(typeof(AssetCategory), category).ToLower() + "/";
            switch (category)
            {
                case AssetCategory.THUMB:
                    extension = ".jpg";
                    break;
                case AssetCategory.AUDIO:
                    extension = ".mp3";
                    break;
                case AssetCategory.SCORE:
                    extension = ".json";
                    break;
            }
            // No separator is inserted before the folder, so RealSourceUrl must end with one.
            // Example: AUDIO with name "12" gives RealSourceUrl + "audio/12.mp3", while categories
            // without a case get no extension. This reads Sys, which DataComponent only creates in
            // its OnStart.
            return string.Format("{0}{1}{2}{3}", GameEntry.Data.Sys.CurrChannelConfig.RealSourceUrl, folder, name,extension);
        }

        public string GetLocalPath(AssetCategory category) {
            // Path.Combine with a single element returns it unchanged, giving CachePath + "/audio"
            // for AUDIO.
            return Path.Combine(new string[] { CachePath + "/" + System.Enum.GetName(typeof(AssetCategory), category).ToLower()});
        }

        public bool CheckCache(AssetEntity entity, out string path)
        {
            // For categories without a case the path stays empty, and File.Exists on it returns
            // false.
            path = "";
            switch (entity.Category)
            {
                case AssetCategory.THUMB:
                    path = GetLocalPath(entity.Category) + "/" + entity.Name + ".jpg";
                    break;
                case AssetCategory.AUDIO:
                    path = GetLocalPath(entity.Category) + "/" + entity.Name + ".mp3";
                    break;
                case AssetCategory.SCORE:
                    path =  GetLocalPath(entity.Category) + "/" + entity.Name + ".json";
                    break;
            }
            return File.Exists(path);
        }

        public bool CheckAudio(int id)
        {
            // Same layout as CheckCache uses for AUDIO, keyed by the numeric id.
            return File.Exists( GetLocalPath(AssetCategory.AUDIO) + "/" + id + ".mp3");
        }

        public void CacheAsset(AssetEntity entity, BaseAction<float> onUpdate, BaseAction<object> onComplete)
        {
            mCacheManager.CacheAsset(entity, onUpdate, onComplete);
        }

        public void CacheAudio(string name, BaseAction<AudioClip> onComplete, BaseAction<float> onUpdate = null)
        {
            AssetEntity entity = new AssetEntity()
            {
                Name = name,
                Path = GetCachePath(AssetCategory.AUDIO,name),
                Category = AssetCategory.AUDIO
            };
            // The cast gives null both when nothing was fetched and when the object is not an
            // AudioClip, but only the first case is logged.
            CacheAsset(entity, onUpdate, (obj) =>
            {
                if (obj == null)
                {
                    GameEntry.LogError("声音资源不存在 name=" + name + " path=" + GameEntry.Data.Sys.CurrChannelConfig.RealSourceUrl);
                }
                onComplete?.Invoke(obj as AudioClip);
            });
        }

        public void CacheAudio(int id, BaseAction<AudioClip> onComplete, BaseAction<float> onUpdate = null)
        {
            CacheAudio(id.ToString(), onComplete, onUpdate);
        }
        public void CacheSprite(string name, BaseAction<Sprite> onComplete, BaseAction<float> onUpdate = null)
        {
            AssetEntity entity = new AssetEntity()
            {
                Name = name,
                Path = GetCachePath(AssetCategory.THUMB, name),
                Category = AssetCategory.THUMB
            };
            CacheAsset(entity, onUpdate, (obj) =>
            {
                if (obj == null)
                {
                    GameEntry.LogError("图片资源不存在 name=" + name + " path=" + GameEntry.Data.Sys.CurrChannelConfig.RealSourceUrl);
                }
                onComplete?.Invoke(obj as Sprite);
            });
        }

        public void CacheSprite(int id, BaseAction<Sprite> onComplete, BaseAction<float> onUpdate = null)
        {
            CacheSprite(id.ToString(), onComplete, onUpdate);

        }

        public void CacheScore(string name, BaseAction<string> onComplete, BaseAction<float> onUpdate = null)
        {
            AssetEntity entity = new AssetEntity()
            {
                Name = name,
                Path = GetCachePath(AssetCategory.SCORE, name),
                Category = AssetCategory.SCORE
            };
            CacheAsset(entity, onUpdate, (obj) =>
            {
                if(obj==null)
                {
                    GameEntry.LogError("曲谱资源不存在 name=" + name + " path=" + GameEntry.Data.Sys.CurrChannelConfig.RealSourceUrl);
                }
                onComplete?.Invoke(obj as string);
            });
        }

        public void CacheScore(int id, BaseAction<string> onComplete, BaseAction<float> onUpdate = null)
        {
            CacheScore(id.ToString(), onComplete, onUpdate);
        }

        public void ClearCache(AssetEntity entity)
        {
            string path;
            // Reuses CheckCache to build the file path; for a category without a case nothing is
            // deleted.
            if (CheckCache(entity, out path))
            {
                File.Delete(path);
            }
        }

        public void ClearCache(AssetCategory category)
        {
            string path = GetLocalPath(category);
            if (Directory.Exists(path))
            {
                // The recursive delete removes the category folder together with everything in it.
                Directory.Delete(path, true);
            }
        }

        public void ClearCache()
        {
            if (Directory.Exists(CachePath))
            {
                // Removes every category folder at once, along with anything else under Cache.
                Directory.Delete(CachePath, true);
            }
          
        }
    }
}
