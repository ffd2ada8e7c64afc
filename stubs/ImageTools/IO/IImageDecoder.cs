// Stands in for ImageTools' IImageDecoder: what Decoders.AddDecoder registers.
using System.IO;

namespace ImageTools.IO
{
    public interface IImageDecoder
    {
        /// <summary>Bytes IsSupportedFileFormat needs from the start of the data.</summary>
        int HeaderSize { get; }

        bool IsSupportedFileFormat(byte[] header);

        void Decode(ExtendedImage image, Stream stream);
    }
}
