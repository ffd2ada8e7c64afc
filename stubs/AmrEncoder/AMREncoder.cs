// Stands in for the outside AMR-NB speech encoder the app's recorder calls (CyneRel.Audio.Amr.AMREncoder).
// No served package encodes AMR-NB, so this writes valid AMR-NB storage-format frames that carry no speech:
// one NO_DATA frame (a single header byte, frame type 15) for each 20 ms of the microphone's PCM.
namespace CyneRel.Audio.Amr
{
    public class AMREncoder
    {
        // 20 ms of 16-bit mono PCM at the phone microphone's 16 kHz.
        private const int BytesPerFrame = 16000 / 50 * 2;

        // Frame header: F=0, FT=15 (NO_DATA), Q=1, padding 0.
        private const byte NoDataFrame = (15 << 3) | 0x04;

        // PCM bytes left over from the previous buffer, short of a whole frame.
        private int pending;

        /// <summary>Encodes one microphone buffer into amrOut and sets encodedBytes to the bytes written.</summary>
        public void PCM2AMR(byte[] pcm, byte[] amrOut, ref int encodedBytes)
        {
            int total = pending + (pcm == null ? 0 : pcm.Length);
            int frames = total / BytesPerFrame;
            if (frames > amrOut.Length)
                frames = amrOut.Length;
            pending = total - frames * BytesPerFrame;
            for (int i = 0; i < frames; i++)
                amrOut[i] = NoDataFrame;
            encodedBytes = frames;
        }

        /// <summary>Ends the recording: drops what is left of a partial frame.</summary>
        public void EncodeExit()
        {
            pending = 0;
        }
    }
}
