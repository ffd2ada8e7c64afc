// Stands in for ImageTools' GifDecoder; the decoding is Sdcb.SimdCodecs.Gif's.
using System;
using System.Collections.Generic;
using System.IO;
using Sdcb.SimdCodecs.Abstractions;
using Sdcb.SimdCodecs.Gif;

namespace ImageTools.IO.Gif
{
    public class GifDecoder : IImageDecoder
    {
        public int HeaderSize
        {
            get { return 6; }
        }

        public bool IsSupportedFileFormat(byte[] header)
        {
            return header.Length >= 6 && header[0] == 'G' && header[1] == 'I' && header[2] == 'F'
                && header[3] == '8' && (header[4] == '7' || header[4] == '9') && header[5] == 'a';
        }

        /// <summary>
        /// Reads the whole stream (from its start when it can seek) and fills the image with every frame,
        /// each the composited canvas. Throws InvalidDataException on data that is not a GIF.
        /// </summary>
        public void Decode(ExtendedImage image, Stream stream)
        {
            if (stream.CanSeek)
                stream.Position = 0;
            var memory = new MemoryStream();
            stream.CopyTo(memory);
            IImageFrameReader reader;
            if (!GifImageDecoder.TryOpenFrames(memory.ToArray(), out reader) || reader.FrameCount == 0)
                throw new InvalidDataException("The data is not a GIF image.");
            var frames = new List<ImageFrame>();
            using (reader as IDisposable)
            {
                for (int i = 0; i < reader.FrameCount; i++)
                {
                    ImageFrameInfo info;
                    IDecodedImage decoded;
                    if (!reader.TryGetFrameInfo(i, out info) || !reader.TryDecodeFrame(i, out decoded, default, default))
                        throw new InvalidDataException("GIF frame " + i + " cannot be decoded.");
                    using (decoded)
                    {
                        int delay = info.Duration.HasValue ? (int)info.Duration.Value.TotalMilliseconds : 0;
                        frames.Add(new ImageFrame(decoded.Width, decoded.Height, decoded.ToRgba8(), delay));
                    }
                }
            }
            image.SetFrames(frames);
        }
    }
}
