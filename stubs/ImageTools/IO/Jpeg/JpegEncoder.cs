// Stands in for ImageTools' JpegEncoder; the encoding is Sdcb.SimdCodecs.Jpeg's.
using System.IO;

namespace ImageTools.IO.Jpeg
{
    public class JpegEncoder
    {
        /// <summary>Writes the first frame as a JPEG at the stream's position (alpha is dropped).</summary>
        public void Encode(ExtendedImage image, Stream stream)
        {
            if (image.Frames.Count == 0)
                throw new InvalidDataException("The image has no frame to encode.");
            ImageFrame frame = image.Frames[0];
            byte[] jpeg = Sdcb.SimdCodecs.Jpeg.JpegEncoder.Encode(frame.Pixels, frame.PixelWidth, frame.PixelHeight, 4, null);
            stream.Write(jpeg, 0, jpeg.Length);
        }
    }
}
