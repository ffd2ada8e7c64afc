// Stands in for the phone runtime (Windows Phone 7.1): System.Windows.Media.Imaging.Extensions (SaveJpeg/LoadJpeg). JPEG is really encoded (Sdcb.SimdCodecs.Jpeg) and decoded (the BitmapSource decoder).
using System.IO;
using Sdcb.SimdCodecs.Jpeg;

namespace System.Windows.Media.Imaging
{
    public static partial class Extensions
    {
        /// <summary>Writes the bitmap, scaled to the target size, as a JPEG. Transparent pixels come out
        /// black (JPEG has no alpha); orientation is not used, as on the phone.</summary>
        public static void SaveJpeg(this WriteableBitmap bitmap, Stream targetStream, int targetWidth, int targetHeight, int orientation, int quality)
        {
            if (bitmap == null) throw new ArgumentNullException("bitmap");
            if (targetStream == null) throw new ArgumentNullException("targetStream");
            if (targetWidth <= 0 || targetHeight <= 0) throw new ArgumentOutOfRangeException(targetWidth <= 0 ? "targetWidth" : "targetHeight");
            if (quality < 0 || quality > 100) throw new ArgumentOutOfRangeException("quality");
            int sw = bitmap.PixelWidth, sh = bitmap.PixelHeight;
            int[] pixels = bitmap.Pixels ?? new int[sw * sh];
            var rgb = new byte[targetWidth * targetHeight * 3];
            for (int y = 0; y < targetHeight; y++)
            {
                int sy = sh == 0 ? -1 : (int)((long)y * sh / targetHeight);
                for (int x = 0; x < targetWidth; x++)
                {
                    int sx = sw == 0 ? -1 : (int)((long)x * sw / targetWidth);
                    int p = sx < 0 || sy < 0 ? 0 : pixels[sy * sw + sx];
                    int o = (y * targetWidth + x) * 3;
                    rgb[o] = (byte)(p >> 16);
                    rgb[o + 1] = (byte)(p >> 8);
                    rgb[o + 2] = (byte)p;
                }
            }
            byte[] jpeg = JpegEncoder.Encode(rgb, targetWidth, targetHeight, 3, new JpegEncodeOptions { Quality = Math.Max(1, quality) });
            targetStream.Write(jpeg, 0, jpeg.Length);
        }

        /// <summary>Replaces the bitmap's pixels (and size) with the decoded JPEG.</summary>
        public static void LoadJpeg(this WriteableBitmap bitmap, Stream sourceStream)
        {
            if (bitmap == null) throw new ArgumentNullException("bitmap");
            if (sourceStream == null) throw new ArgumentNullException("sourceStream");
            int w, h;
            int[] pixels = BitmapSource.Decode(sourceStream, out w, out h);
            bitmap.SetPixels(pixels, w, h);
        }
    }
}
