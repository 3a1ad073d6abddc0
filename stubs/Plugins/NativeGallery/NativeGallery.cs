// Stand-in for the NativeGallery plug-in: the gallery picker returns what the console's `file`
// command named (through the OpenFileWindow stand-in), and images load from disk.
using System.IO;
using UnityEngine;

public static class NativeGallery
{
    public delegate void MediaPickCallback(string path);

    public static void GetImageFromGallery(MediaPickCallback callback, string title = "", string mime = "image/*")
    {
        OpenFileWindow.SelectFile((path) => callback(path));
    }

    /// <summary>
    /// Null when the file is missing or is not an image.
    /// </summary>
    public static Texture2D LoadImageAtPath(string imagePath, int maxSize = -1, bool markTextureNonReadable = true, bool generateMipmaps = true, bool linearColorSpace = false)
    {
        if (!File.Exists(imagePath))
        {
            return null;
        }
        Texture2D texture = new Texture2D(2, 2);
        return texture.LoadImage(File.ReadAllBytes(imagePath)) ? texture : null;
    }
}
