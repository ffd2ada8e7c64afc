// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Xna.Framework.Audio.SoundEffect: reads a PCM wave stream; Play makes no sound.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Audio
{
    public sealed partial class SoundEffect : IDisposable
    {
        private readonly byte[] data;

        private SoundEffect(byte[] data) { this.data = data; }

        public static SoundEffect FromStream(Stream stream)
        {
            if (stream == null) throw new ArgumentNullException("stream");
            var ms = new MemoryStream();
            stream.CopyTo(ms);
            byte[] bytes = ms.ToArray();
            // Only the RIFF and WAVE tags are checked; XNA also rejects wave data that is not PCM.
            if (bytes.Length < 12 || bytes[0] != 'R' || bytes[1] != 'I' || bytes[2] != 'F' || bytes[3] != 'F'
                || bytes[8] != 'W' || bytes[9] != 'A' || bytes[10] != 'V' || bytes[11] != 'E')
                throw new ArgumentException("Ensure that the specified stream contains valid PCM mono or stereo wave data.");
            return new SoundEffect(bytes);
        }

        public bool Play() { return true; }

        public void Dispose() { }
    }
}
