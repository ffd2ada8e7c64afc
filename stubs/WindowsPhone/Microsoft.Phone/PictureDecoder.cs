// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.PictureDecoder: decodes a JPEG into a WriteableBitmap.
using System;
using System.IO;
using System.Windows.Media.Imaging;

namespace Microsoft.Phone
{
    public static partial class PictureDecoder
    {
        public static WriteableBitmap DecodeJpeg(Stream source)
        {
            if (source == null) throw new ArgumentNullException("source");
            var bitmap = new WriteableBitmap(0, 0);
            bitmap.LoadJpeg(source);
            return bitmap;
        }

        /// <summary>Decodes and scales down (keeping the aspect ratio) to fit maxPixelWidth x maxPixelHeight.</summary>
        public static WriteableBitmap DecodeJpeg(Stream source, int maxPixelWidth, int maxPixelHeight)
        {
            var full = DecodeJpeg(source);
            int w = full.PixelWidth, h = full.PixelHeight;
            if (w <= maxPixelWidth && h <= maxPixelHeight) return full;
            double scale = Math.Min((double)maxPixelWidth / w, (double)maxPixelHeight / h);
            int tw = Math.Max(1, (int)(w * scale)), th = Math.Max(1, (int)(h * scale));
            var result = new WriteableBitmap(tw, th);
            int[] src = full.Pixels, dst = result.Pixels;
            for (int y = 0; y < th; y++)
                for (int x = 0; x < tw; x++)
                    dst[y * tw + x] = src[(int)((long)y * h / th) * w + (int)((long)x * w / tw)];
            return result;
        }
    }
}
