// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Media.Imaging.WriteableBitmap.
namespace System.Windows.Media.Imaging
{
    /// <summary>Keeps its pixels (premultiplied ARGB) in Pixels. Nothing is drawn: Render leaves them as they are.</summary>
    public sealed partial class WriteableBitmap : BitmapSource
    {
        public WriteableBitmap(int pixelWidth, int pixelHeight)
        {
            SetPixels(new int[pixelWidth * pixelHeight], pixelWidth, pixelHeight);
            OnDecoded(null);
        }

        public WriteableBitmap(BitmapSource source)
        {
            if (source == null) throw new ArgumentNullException("source");
            var src = source.DecodedPixels ?? new int[source.PixelWidth * source.PixelHeight];
            SetPixels((int[])src.Clone(), source.PixelWidth, source.PixelHeight);
            OnDecoded(null);
        }

        /// <summary>
        /// Pixels stay zero, unlike the phone runtime, which renders the element into them.
        /// </summary>
        public WriteableBitmap(UIElement element, Transform transform)
        {
            var fe = element as FrameworkElement;
            int w = fe != null ? (int)Math.Max(0, fe.ActualWidth) : 0;
            int h = fe != null ? (int)Math.Max(0, fe.ActualHeight) : 0;
            SetPixels(new int[w * h], w, h);
            OnDecoded(null);
        }

        public int[] Pixels { get { return DecodedPixels; } }

        public void Invalidate() { }

        public void Render(UIElement element, Transform transform) { }

        public override void SetSource(System.IO.Stream streamSource)
        {
            base.SetSource(streamSource);
        }
    }
}
