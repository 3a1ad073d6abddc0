/*
 * Extension that lets any MonoBehaviour implementing IUploadSprite start the Upload coroutine on
 * itself, passing the sprite, url and name along.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace PridaVia
{
    public static class IUploadSpriteExt
    {
        public static void UploadSprite<T>(this T t,Sprite sprite,string url,string name) where T : MonoBehaviour, IUploadSprite
        {
            t.StartCoroutine(Upload(sprite, url, name));
        }
        
        private static IEnumerator Upload(Sprite sprite,string url,string name)
        {
            WWWForm form = new WWWForm();
            UnityWebRequest.Post(url, form).Dispose();
            yield return null;
        }
    }
}
