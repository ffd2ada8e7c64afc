using System;
using System.Windows.Media.Imaging;

namespace CyneRel.Filter
{
    /// <summary>
    /// A copy of a picture's pixels (ARGB, premultiplied as WriteableBitmap keeps them) that the
    /// photo filters read and write.
    /// </summary>
    public class Bitmap
    {
        public Bitmap(WriteableBitmap source)
            : this(source.PixelWidth, source.PixelHeight)
        {
            Array.Copy(source.Pixels, Pixels, Pixels.Length);
        }

        public Bitmap(int width, int height)
        {
            Width = width;
            Height = height;
            Pixels = new int[width * height];
        }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public int[] Pixels { get; private set; }

        public WriteableBitmap ToWriteableBitmap()
        {
            WriteableBitmap bitmap = new WriteableBitmap(Width, Height);
            Array.Copy(Pixels, bitmap.Pixels, Pixels.Length);
            bitmap.Invalidate();
            return bitmap;
        }
    }
}
