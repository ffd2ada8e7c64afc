// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Media.Imaging.BitmapSource.
using System.IO;
using StbImageSharp;

namespace System.Windows.Media.Imaging
{
    /// <summary>Decodes the image for real (StbImageSharp, fully managed): PixelWidth/PixelHeight and the
    /// pixels (premultiplied ARGB, as the phone's WriteableBitmap keeps them).</summary>
    public abstract partial class BitmapSource : ImageSource
    {
        public static readonly DependencyProperty PixelWidthProperty = DependencyProperty.Register("PixelWidth", typeof(int), typeof(BitmapSource), new PropertyMetadata(0));
        public static readonly DependencyProperty PixelHeightProperty = DependencyProperty.Register("PixelHeight", typeof(int), typeof(BitmapSource), new PropertyMetadata(0));

        public int PixelWidth { get { return (int)GetValue(PixelWidthProperty); } }
        public int PixelHeight { get { return (int)GetValue(PixelHeightProperty); } }

        /// <summary>0 not decoded yet, 1 decoded, 2 failed.</summary>
        internal int DecodeState { get; private set; }
        internal Exception DecodeError { get; private set; }
        internal int[] DecodedPixels { get; set; }

        /// <summary>Raised (on the UI thread) once a decode finished, with the error if it failed.</summary>
        internal event Action<BitmapSource, Exception> Decoded;

        public virtual void SetSource(Stream streamSource)
        {
            if (streamSource == null) throw new ArgumentNullException("streamSource");
            int w, h;
            var pixels = Decode(streamSource, out w, out h);
            SetPixels(pixels, w, h);
            OnDecoded(null);
        }

        internal static int[] Decode(Stream stream, out int width, out int height)
        {
            if (stream.CanSeek) stream.Position = 0;
            var image = ImageResult.FromStream(stream, ColorComponents.RedGreenBlueAlpha);
            width = image.Width;
            height = image.Height;
            var data = image.Data;
            var pixels = new int[width * height];
            for (int i = 0; i < pixels.Length; i++)
            {
                int r = data[i * 4], g = data[i * 4 + 1], b = data[i * 4 + 2], a = data[i * 4 + 3];
                if (a < 255) { r = r * a / 255; g = g * a / 255; b = b * a / 255; }
                pixels[i] = (a << 24) | (r << 16) | (g << 8) | b;
            }
            return pixels;
        }

        internal void SetPixels(int[] pixels, int width, int height)
        {
            DecodedPixels = pixels;
            SetValue(PixelWidthProperty, width);
            SetValue(PixelHeightProperty, height);
        }

        internal void OnDecoded(Exception error)
        {
            DecodeState = error == null ? 1 : 2;
            DecodeError = error;
            var h = Decoded;
            if (h != null) Dispatcher.BeginInvoke(() => h(this, error));
        }
    }
}
