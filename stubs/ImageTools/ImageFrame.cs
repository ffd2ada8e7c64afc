// Stands in for ImageTools' ImageFrame: one frame of an ExtendedImage.
namespace ImageTools
{
    /// <summary>
    /// One frame: the whole canvas as RGBA bytes (4 per pixel, rows top to bottom) and how long it is shown.
    /// </summary>
    public class ImageFrame
    {
        internal ImageFrame(int width, int height, byte[] pixels, int delayTime)
        {
            PixelWidth = width;
            PixelHeight = height;
            Pixels = pixels;
            DelayTime = delayTime;
        }

        public int PixelWidth { get; private set; }

        public int PixelHeight { get; private set; }

        public byte[] Pixels { get; private set; }

        /// <summary>Milliseconds the frame is shown (0 for a still image).</summary>
        public int DelayTime { get; private set; }
    }
}
