// Stands in for ImageTools' Decoders: the registry ExtendedImage.UriSource loads through.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ImageTools.IO
{
    public static class Decoders
    {
        private static readonly List<Type> decoderTypes = new List<Type>();

        /// <summary>Registers a decoder type once; adding it again does nothing.</summary>
        public static void AddDecoder<TDecoder>() where TDecoder : IImageDecoder, new()
        {
            lock (decoderTypes)
            {
                if (!decoderTypes.Contains(typeof(TDecoder)))
                    decoderTypes.Add(typeof(TDecoder));
            }
        }

        internal static IList<IImageDecoder> GetAvailableDecoders()
        {
            lock (decoderTypes)
            {
                return decoderTypes.Select(t => (IImageDecoder)Activator.CreateInstance(t)).ToList();
            }
        }
    }
}
