/*
 * Loads a texture from a URL into a UI Image as a sprite, caches downloads under
 * Application.persistentDataPath by file name, and reads the cached copy on later calls.
 * LoadSprite decides between local and remote and counts the loads that asked for the loading
 * form. It opens UI_ImageLoading when needed, then starts the Load coroutine on the caller. Load
 * fetches the texture, builds a centred sprite, sizes the Image by StretchType and writes remote
 * downloads to the cache. On its exit paths it decrements the shared counter for counted loads and
 * closes the form when the counter is zero or below.
 */
using System.Collections;
using System.IO;
using PridaVia.Manager;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using XGame;

namespace PridaVia
{
    public static class ILoadSpriteExt
    {
        /// <summary>
        /// Number of showLoading loads still in progress, shared by every caller. The UI_ImageLoading form
        /// is shown while it is above zero.
        /// </summary>
        private static int loadTimes = 0;
        /// <summary>
        /// Runs the coroutine on t, so the load stops if that MonoBehaviour is destroyed or its
        /// GameObject is deactivated.
        /// </summary>
        public static void LoadSprite<T>(this T t, Image image, string url,
            StretchType type = StretchType.None, bool showLoading = false) where T : MonoBehaviour, ILoadSprite
        {
            bool isLocal = CheckCache(url);
            if (isLocal)
            {
                url = "file://" + Application.persistentDataPath + "/" + Path.GetFileName(url);
            }

            if (showLoading)
            {
                // Resets a negative count to zero before adding this load, so the form logic below
                // starts from a non-negative count.
                if (loadTimes<0)
                {
                    loadTimes = 0;
                }
                loadTimes++;
                GameEntry.Log(LogCategory.NORMAL,loadTimes.ToString());
            }
            // Opens the form whenever any counted load is pending, even if this call did not ask
            // for it. The open callback closes the form again after 0.5 seconds if every counted
            // load finished before the form was ready.
            if (loadTimes>0 && !GameEntry.UI.UIIsExists(UIFormId.UI_ImageLoading))
            {
                GameEntry.UI.OpenUIForm(UIFormId.UI_ImageLoading,null, (uIFormBase) =>
                {
                    if (loadTimes<=0)
                    {
                        t.StartCoroutine(closeForm());
                    }
                });
            }
            t.StartCoroutine(Load(image, url, isLocal,type,showLoading));
        }

        private static IEnumerator closeForm()
        {
            yield return new WaitForSeconds(0.5f);
            GameEntry.UI.CloseUIForm(UIFormId.UI_ImageLoading);
            yield return null;
        }

        /// <summary>
        /// 检查本地缓存
        /// </summary>
        /// <param name="url"></param>
        public static bool CheckCache(string url)
        {
            // The cache key is only the URL's file name, so different URLs that end in the same
            // name map to one cached file.
            return File.Exists(Application.persistentDataPath + "/" + Path.GetFileName(url));
        }
        /// <summary>
        /// 加载图片
        /// </summary>
        /// <param name="image"></param>
        /// <param name="url"></param>
        /// <param name="isLocal"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static IEnumerator Load(Image image, string url, bool isLocal,
            StretchType type = StretchType.None,bool showLoading = false)
        {
            UnityWebRequest request = UnityWebRequestTexture.GetTexture(url);
            yield return request.SendWebRequest();
            if (!request.isNetworkError && !request.isHttpError)
            {
                Texture2D tex = DownloadHandlerTexture.GetContent(request);
                if (tex == null)
                {
                    if (showLoading)
                    {
                        loadTimes--;
                        GameEntry.Log(LogCategory.NORMAL,loadTimes.ToString());
                        if (loadTimes<=0)
                        {
                            GameEntry.UI.CloseUIForm(UIFormId.UI_ImageLoading);
                        }
                    }
                    yield break;
                }
                // The rect spans the whole texture, and the pivot Vector2.one / 2 centres the
                // sprite.
                Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.one / 2);
                if (sprite == null)
                {
                    if (showLoading)
                    {
                        loadTimes--;
                        GameEntry.Log(LogCategory.NORMAL,loadTimes.ToString());
                        if (loadTimes<=0)
                        {
                            GameEntry.UI.CloseUIForm(UIFormId.UI_ImageLoading);
                        }
                    }
                    yield break;
                }
                float scale;
                switch (type)
                {
                    case StretchType.None:
                        image.SetImage(sprite, false);
                        break;
                    case StretchType.Width:
                        // Scales the whole Image uniformly so that the sprite's height matches the
                        // Image's current height. For example, a sprite 400 pixels high in an
                        // Image 200 high gives a scale of 0.5.
                        scale = image.rectTransform.rect.height / sprite.rect.height;
                        image.SetImage(sprite, true);
                        //使用缩放变化按比例缩放
                        image.transform.localScale = Vector3.one * scale;
                        break;
                    case StretchType.Heigth:
                        scale = image.rectTransform.rect.width / sprite.rect.width;
                        image.SetImage(sprite, true);
                        // The width becomes the screen width, and the height keeps the sprite's
                        // height in proportion to the Image's current width. For example,
                        // Screen.width 1080, rect width 540 and sprite height 300 give a height of
                        // 600.
                        image.rectTransform.sizeDelta = new Vector2(Screen.width,
                            Screen.width / image.rectTransform.rect.width * sprite.rect.height);
                        break;
                    case StretchType.Native:
                        image.SetImage(sprite, true);
                        break;
                }

                // Only remote loads are written back to the cache; FileMode.Create replaces any
                // existing file with the same name.
                if (!isLocal)
                {
                    if (request.downloadHandler.data != null)
                    {
                        FileStream fileStream = new FileStream(
                            Application.persistentDataPath + "/" + Path.GetFileName(url),
                            FileMode.Create, FileAccess.Write);
                        fileStream.Write(request.downloadHandler.data, 0, request.downloadHandler.data.Length);
                        //清空缓存
                        fileStream.Flush();
                        //关闭流
                        fileStream.Close();
                    }
                }
            }
            else
            {
                GameEntry.LogError(request.url+request.error);
            }

            // Shared exit for success and for request errors. The two early yield break paths
            // above decrement on their own, so each counted load is decremented once on these
            // paths.
            if (showLoading)
            {
                loadTimes--;
                GameEntry.Log(LogCategory.NORMAL,loadTimes.ToString());
                if (loadTimes<=0)
                {
                    GameEntry.UI.CloseUIForm(UIFormId.UI_ImageLoading);
                }
            }
        }
    }
}
