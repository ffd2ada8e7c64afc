// Stands in for ImageTools' ExtendedImage: an image of one or more frames (an animated GIF keeps them all).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows;
using System.Windows.Resources;
using ImageTools.IO;

namespace ImageTools
{
    public class ExtendedImage
    {
        private readonly List<ImageFrame> frames = new List<ImageFrame>();
        private Uri uriSource;

        /// <summary>The frames in display order; empty until decoded.</summary>
        public IList<ImageFrame> Frames
        {
            get { return frames; }
        }

        public int PixelWidth
        {
            get { return frames.Count > 0 ? frames[0].PixelWidth : 0; }
        }

        public int PixelHeight
        {
            get { return frames.Count > 0 ? frames[0].PixelHeight : 0; }
        }

        /// <summary>
        /// Setting it loads the image through the registered decoders (Decoders.AddDecoder): a relative
        /// URI is an application resource and loads at once; an absolute one is fetched on a pool thread.
        /// </summary>
        public Uri UriSource
        {
            get { return uriSource; }
            set
            {
                uriSource = value;
                if (value == null)
                    return;
                if (!value.IsAbsoluteUri)
                {
                    StreamResourceInfo info = Application.GetResourceStream(value);
                    if (info != null)
                    {
                        using (Stream stream = info.Stream)
                            Load(stream);
                    }
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    try
                    {
                        using (WebResponse response = WebRequest.Create(value).GetResponse())
                        using (Stream stream = response.GetResponseStream())
                            Load(stream);
                    }
                    catch (Exception)
                    {
                        // the image stays empty, as when no decoder knows the data
                    }
                });
            }
        }

        internal void SetFrames(IEnumerable<ImageFrame> decoded)
        {
            lock (frames)
            {
                frames.Clear();
                frames.AddRange(decoded);
            }
        }

        private void Load(Stream stream)
        {
            var memory = new MemoryStream();
            stream.CopyTo(memory);
            byte[] data = memory.ToArray();
            IImageDecoder decoder = Decoders.GetAvailableDecoders()
                .FirstOrDefault(d => data.Length >= d.HeaderSize && d.IsSupportedFileFormat(data.Take(d.HeaderSize).ToArray()));
            if (decoder != null)
                decoder.Decode(this, new MemoryStream(data));
        }
    }
}
