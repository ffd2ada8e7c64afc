// Stands in for WriteableBitmapEx's WriteableBitmapExtensions (Rotate, Resize, Blit) over the
// WriteableBitmap's Pixels: premultiplied ARGB, one int a pixel, rows top to bottom.
namespace System.Windows.Media.Imaging
{
    public static class WriteableBitmapExtensions
    {
        public enum Interpolation
        {
            NearestNeighbor
        }

        /// <summary>A new bitmap turned clockwise by 90, 180 or 270 degrees; any other angle gives a copy.</summary>
        public static WriteableBitmap Rotate(this WriteableBitmap bmp, int angle)
        {
            int w = bmp.PixelWidth, h = bmp.PixelHeight;
            int[] src = bmp.Pixels;
            angle = ((angle % 360) + 360) % 360;
            bool turned = angle == 90 || angle == 270;
            var result = new WriteableBitmap(turned ? h : w, turned ? w : h);
            int[] dst = result.Pixels;
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    int p = src[y * w + x];
                    switch (angle)
                    {
                        case 90: dst[x * h + (h - 1 - y)] = p; break;
                        case 180: dst[(h - 1 - y) * w + (w - 1 - x)] = p; break;
                        case 270: dst[(w - 1 - x) * h + y] = p; break;
                        default: dst[y * w + x] = p; break;
                    }
                }
            }
            return result;
        }

        /// <summary>A new bitmap of the given size, each pixel taken from the nearest source pixel.</summary>
        public static WriteableBitmap Resize(this WriteableBitmap bmp, int width, int height, Interpolation interpolation)
        {
            int w = bmp.PixelWidth, h = bmp.PixelHeight;
            int[] src = bmp.Pixels;
            var result = new WriteableBitmap(width, height);
            int[] dst = result.Pixels;
            for (int y = 0; y < height; y++)
            {
                int sy = (int)((long)y * h / height);
                for (int x = 0; x < width; x++)
                    dst[y * width + x] = src[sy * w + (int)((long)x * w / width)];
            }
            return result;
        }

        /// <summary>
        /// Draws sourceRect of source into destRect of bmp (scaled to fit, nearest pixel), blending by the
        /// source's alpha; pixels outside bmp are skipped.
        /// </summary>
        public static void Blit(this WriteableBitmap bmp, Rect destRect, WriteableBitmap source, Rect sourceRect)
        {
            int dw = bmp.PixelWidth, dh = bmp.PixelHeight, sw = source.PixelWidth, sh = source.PixelHeight;
            int[] dst = bmp.Pixels, src = source.Pixels;
            int dx0 = (int)destRect.X, dy0 = (int)destRect.Y, dRectW = (int)destRect.Width, dRectH = (int)destRect.Height;
            if (dRectW <= 0 || dRectH <= 0)
                return;
            double scaleX = sourceRect.Width / dRectW, scaleY = sourceRect.Height / dRectH;
            for (int j = 0; j < dRectH; j++)
            {
                int y = dy0 + j;
                int sy = (int)(sourceRect.Y + j * scaleY);
                if (y < 0 || y >= dh || sy < 0 || sy >= sh)
                    continue;
                for (int i = 0; i < dRectW; i++)
                {
                    int x = dx0 + i;
                    int sx = (int)(sourceRect.X + i * scaleX);
                    if (x < 0 || x >= dw || sx < 0 || sx >= sw)
                        continue;
                    dst[y * dw + x] = Blend(src[sy * sw + sx], dst[y * dw + x]);
                }
            }
        }

        // Source over destination, both premultiplied.
        private static int Blend(int s, int d)
        {
            int sa = (s >> 24) & 0xff;
            if (sa == 255)
                return s;
            if (sa == 0)
                return d;
            int inv = 255 - sa;
            int a = sa + (((d >> 24) & 0xff) * inv) / 255;
            int r = ((s >> 16) & 0xff) + (((d >> 16) & 0xff) * inv) / 255;
            int g = ((s >> 8) & 0xff) + (((d >> 8) & 0xff) * inv) / 255;
            int b = (s & 0xff) + ((d & 0xff) * inv) / 255;
            return (a << 24) | (r << 16) | (g << 8) | b;
        }
    }
}
