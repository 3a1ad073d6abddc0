/*
 * Lets the user pick a PNG from the device gallery and returns it as a Texture2D. Awake puts the
 * latest instance in the static Instance. GetImage passes the loaded texture to the caller's
 * callback, and does nothing if picking or loading fails.
 */
using UnityEngine;
using System;
using UnityEngine.Networking;
using PridaVia;

public class GameGallery : MonoBehaviour
{
    public static GameGallery Instance;

    void Awake () {
        Instance = this;
    }
    /// <summary>
    /// 相册选择
    /// </summary>
    /// <param name="onPicked"></param>
    public void GetImage(Action<Texture2D> onPicked)
    {
        NativeGallery.GetImageFromGallery(delegate (string path)
        {
            if (path != null)
            {
                //转为Texture2D格式
                var texture = NativeGallery.LoadImageAtPath(path, 512, true, true, false);
                if (texture ==null)
                {
                    return;
                }
                onPicked?.Invoke(texture);
            }
        }, "Select a PNG image", "image/png");
    }
}
