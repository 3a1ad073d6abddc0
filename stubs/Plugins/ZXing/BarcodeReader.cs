// Stand-in for ZXing.Net's Unity build (zxing.unity.dll): BarcodeReader and IBarcodeReader decoding Unity's Color32
// pixels, over the ZXing.Net package's generic reader and RGB luminance source.
using UnityEngine;

namespace ZXing
{
    public interface IBarcodeReader
    {
        Result Decode(Color32[] rawColor32, int width, int height);
    }

    public class BarcodeReader : BarcodeReaderGeneric, IBarcodeReader
    {
        /// <summary>
        /// Unity's pixels run row by row from the bottom; the reader takes RGBA bytes from the top.
        /// </summary>
        public Result Decode(Color32[] rawColor32, int width, int height)
        {
            byte[] rgba = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Color32 color = rawColor32[(height - 1 - y) * width + x];
                    int i = (y * width + x) * 4;
                    rgba[i] = color.r;
                    rgba[i + 1] = color.g;
                    rgba[i + 2] = color.b;
                    rgba[i + 3] = color.a;
                }
            }
            return Decode(rgba, width, height, RGBLuminanceSource.BitmapFormat.RGBA32);
        }
    }
}
