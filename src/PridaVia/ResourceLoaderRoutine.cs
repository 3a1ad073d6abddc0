/*
 * Coroutine that resolves a category and name to a Resources path and loads the asset
 * asynchronously. It hands the asset and the routine itself to a callback, so the caller can
 * recycle the routine.
 */
using System.Collections;
using DG.Tweening;
using LitJson;
using Spine.Unity;
using TMPro;
using UnityEngine;

using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace PridaVia
{
    public class ResourceLoaderRoutine
    {
        /// <summary>
        /// 异步加载
        /// </summary>
        /// <param name="category">资源类型</param>
        /// <param name="name">资源名称</param>
        /// <param name="onComplete">完成的回调</param>
        public IEnumerator LoadAsset<T>(ResourceCategory category, string name, BaseAction<T,ResourceLoaderRoutine> onComplete) where T : Object
        {
            // Each listed category prepends its folder path from GameEntry.Resource; for example,
            // UIForm with name X loads UIFormPath + X.
            string path = string.Empty;
            switch (category)
            {
                case ResourceCategory.UIForm:
                    path = GameEntry.Resource.UIFormPath + name;
                    break;
                case ResourceCategory.UIItem:
                    path = GameEntry.Resource.UIItemPath + name;
                    break;
                case ResourceCategory.UISource:
                    path = GameEntry.Resource.UISourcePath + name;
                    break;
                case ResourceCategory.GamePrefab:
                    path = GameEntry.Resource.GamePrefabPath + name;
                    break;
                case ResourceCategory.AudioEf:
                    path = GameEntry.Resource.AudioEfPath + name;
                    break;
                case ResourceCategory.AudioBg:
                    path = GameEntry.Resource.AudioBgPath + name;
                    break;
            }

            ResourceRequest request = Resources.LoadAsync<T>(path);
            yield return request;
            // The asset is cast with as, so the callback receives null when nothing was found at
            // the path or the asset is not a T.
            onComplete?.Invoke(request.asset as T,this);
        }
    }
}
