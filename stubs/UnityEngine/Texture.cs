// Stand-in for the Unity engine (part: textures and sprites): Texture2D holds real pixels (PNG/JPEG decoded by
// StbImageSharp, PNG written by StbImageWriteSharp), WebCamTexture (the console's `camera` picture), Sprite.
using System;
using System.IO;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        internal int m_width;
        internal int m_height;

        public virtual int width { get { return m_width; } set { m_width = value; } }
        public virtual int height { get { return m_height; } set { m_height = value; } }
    }

    public sealed class Texture2D : Texture
    {
        /// <summary>Row by row from the bottom-left corner, as Unity stores them.</summary>
        internal Color32[] m_pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            m_width = width;
            m_height = height;
            format = textureFormat;
            m_pixels = new Color32[Math.Max(0, width * height)];
            for (int i = 0; i < m_pixels.Length; i++) m_pixels[i] = new Color32(205, 205, 205, 255);
        }

        public TextureFormat format { get; private set; }

        public Color32[] GetPixels32() { return (Color32[])m_pixels.Clone(); }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > m_width || y + blockHeight > m_height)
                throw new UnityException("Texture rectangle is out of bounds");
            var result = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
            {
                for (int i = 0; i < blockWidth; i++) result[j * blockWidth + i] = m_pixels[(y + j) * m_width + x + i];
            }
            return result;
        }

        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < m_width && y < m_height) m_pixels[y * m_width + x] = color; }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != m_pixels.Length) throw new UnityException("SetPixels: wrong number of pixels");
            for (int i = 0; i < colors.Length; i++) m_pixels[i] = colors[i];
        }

        /// <summary>There is no rendered screen: the area read is plain white.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int j = 0; j < (int)source.height; j++)
            {
                for (int i = 0; i < (int)source.width; i++) SetPixel(destX + i, destY + j, Color.white);
            }
        }

        /// <summary>
        /// The body is empty: Unity uploads the changed pixels to the GPU here. This stub keeps
        /// pixels only in m_pixels, which every read uses directly, so edits show without it.
        /// </summary>
        public void Apply() { }

        internal bool Decode(byte[] data)
        {
            if (data == null || data.Length == 0) return false;
            StbImageSharp.ImageResult img;
            try
            {
                img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                // On empty or undecodable data, the texture keeps its old size and pixels and the
                // call returns false. In Unity, a failed load replaces the texture with a small
                // placeholder image.
                return false;
            }
            m_width = img.Width;
            m_height = img.Height;
            m_pixels = new Color32[m_width * m_height];
            for (int y = 0; y < m_height; y++)
            {
                int src = (m_height - 1 - y) * m_width * 4;
                for (int x = 0; x < m_width; x++, src += 4)
                    m_pixels[y * m_width + x] = new Color32(img.Data[src], img.Data[src + 1], img.Data[src + 2], img.Data[src + 3]);
            }
            return true;
        }

        internal byte[] Encode()
        {
            var rgba = new byte[m_width * m_height * 4];
            for (int y = 0; y < m_height; y++)
            {
                int dst = (m_height - 1 - y) * m_width * 4;
                for (int x = 0; x < m_width; x++, dst += 4)
                {
                    Color32 c = m_pixels[y * m_width + x];
                    rgba[dst] = c.r;
                    rgba[dst + 1] = c.g;
                    rgba[dst + 2] = c.b;
                    rgba[dst + 3] = c.a;
                }
            }
            using (var ms = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WritePng(rgba, m_width, m_height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
                return ms.ToArray();
            }
        }

        internal override Object CloneAsset()
        {
            var copy = (Texture2D)base.CloneAsset();
            copy.m_pixels = (Color32[])m_pixels.Clone();
            return copy;
        }
    }

    public struct WebCamDevice
    {
        internal string m_Name;
        public string name { get { return m_Name; } }
    }

    /// <summary>One camera, which sees the picture of the console's last `camera` command (blank before): while
    /// playing, width, height and pixels are that picture's; stopped, the last one seen; never played, 16×16 black.</summary>
    public sealed class WebCamTexture : Texture
    {
        /// <summary>What the camera sees; null while the console has given no picture.</summary>
        internal static Texture2D s_view;
        private static readonly Texture2D s_blank = Blank();
        [NonSerialized] private bool m_playing;
        [NonSerialized] private Texture2D m_frame;

        /// <summary>
        /// The requested width and height are ignored, and the device name only becomes the
        /// object's name, so the size always follows the console's picture. In Unity, these pick
        /// the device and the resolution asked of it.
        /// </summary>
        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight) { m_name = deviceName ?? ""; }

        /// <summary>
        /// This always lists exactly one device, named Camera, whereas Unity lists the cameras
        /// actually attached, which may be none.
        /// </summary>
        public static WebCamDevice[] devices { get { return new[] { new WebCamDevice { m_Name = "Camera" } }; } }

        private Texture2D Current { get { return (m_playing ? s_view : m_frame) ?? s_blank; } }
        public override int width { get { return Current.m_width; } }
        public override int height { get { return Current.m_height; } }

        public void Play() { m_playing = true; }

        public void Stop()
        {
            m_frame = Current;
            m_playing = false;
        }

        public Color32[] GetPixels32() { return Current.GetPixels32(); }

        private static Texture2D Blank()
        {
            var tex = new Texture2D(16, 16);
            for (int i = 0; i < tex.m_pixels.Length; i++) tex.m_pixels[i] = new Color32(0, 0, 0, 255);
            return tex;
        }
    }

    public static class ImageConversion
    {
        public static bool LoadImage(this Texture2D tex, byte[] data) { return tex.Decode(data); }
        public static byte[] EncodeToPNG(this Texture2D tex) { return tex.Encode(); }
    }

    public sealed class Sprite : Object
    {
        private Sprite() { }

        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public Texture2D texture { get; private set; }

        /// <summary>The sprite takes the texture's name (in Unity it is empty), so the console can show it.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            if (texture == null) return null;
            return new Sprite { texture = texture, rect = rect, pivot = Vector2.Scale(pivot, rect.size), m_name = texture.name };
        }

        internal static Sprite Blank(string name)
        {
            return new Sprite { rect = new Rect(0, 0, 100, 100), pivot = new Vector2(50, 50), m_name = name };
        }
    }
}
