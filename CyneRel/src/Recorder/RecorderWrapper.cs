using System;
using System.Windows.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using System.IO.IsolatedStorage;
using System.IO;
using CyneRel.Audio.Amr;

namespace CyneRel.Recorder
{
    /// <summary>
    /// Records from the default microphone and AMR-encodes each buffer into memory. The result is
    /// written to isolated storage when recording ends.
    /// </summary>
    public class RecorderWrapper : IDisposable
    {
        private const string recordDir = "Records";

        // The microphone object that is used for recording.
        private Microphone microphone;

        // The temporary buffer where the microphone can write the data.
        private byte[] buffer;

        // The stream where the recording data is stored.
        private MemoryStream stream;

        // Callback for on record complete
        public Action<string, string> RecordCompleted;
        
        // The timer used in conjunction with the Dispatcher to keep the 
        // XNA FrameworkDispatcher alive.
        private DispatcherTimer dt;

        // Audio encoder.
        private AMREncoder encoder;

        public RecorderWrapper()
        {
            // Timer to simulate the XNA game loop (Microphone is from the XNA
            // framework).
            dt = new DispatcherTimer();
            // About 30 updates per second. XNA Microphone events fire only while
            // FrameworkDispatcher.Update is pumped, and errors from Update are ignored.
            dt.Interval = TimeSpan.FromMilliseconds(33);
            dt.Tick += delegate { try { FrameworkDispatcher.Update(); } catch { } };
            dt.Start();
        }

        private void MicrophoneInit()
        {
            // Object representing the physical microphone on the device
            microphone = Microphone.Default;
            
            // Event handler for getting audio data when the buffer is full
            microphone.BufferReady += new EventHandler<EventArgs>(microphone_BufferReady);                        
            
            // Set before sizing the buffer, so each BufferReady delivers exactly 500 ms of
            // samples.
            microphone.BufferDuration = TimeSpan.FromMilliseconds(500);

            // Create audio buffer
            buffer = new byte[microphone.GetSampleSizeInBytes(microphone.BufferDuration)];
        }

        private void MicrophoneDestroy()
        {
            // A new delegate for the same target and method compares equal, so this removes the
            // handler added in MicrophoneInit.
            microphone.BufferReady -= new EventHandler<EventArgs>(microphone_BufferReady);

            microphone = null;
            buffer = null;
        }

        // When the microphone buffer gets full, this event handler will write the buffer contents to the output stream.
        void microphone_BufferReady(object sender, EventArgs e)
        {
            // Retrieve audio data
            microphone.GetData(buffer);
            EncodeBuffer(buffer);
        }

        private void EncodeBuffer(byte[] buffer)
        {
            // Output is sized like the input; encodedBytes reports how much of it the encoder
            // filled.
            byte[] amr_buffer = new byte[buffer.Length];

            int encodedBytes = 0;

            // Convert buffer from 32kHZ to 8kHZ and encode
            encoder.PCM2AMR(buffer, amr_buffer, ref encodedBytes);

            // Copy buffer to audio stream...
            byte[] voice_buffer = new byte[encodedBytes];
            System.Buffer.BlockCopy(amr_buffer, 0, voice_buffer, 0, encodedBytes);

            // Write data to stream
            stream.Write(voice_buffer, 0, voice_buffer.Length);
        }

        /// <summary>
        /// Order matters: the stream, header and encoder must exist before Start, because
        /// BufferReady writes into them.
        /// </summary>
        public void StartRecord()
        {
            // Initialize microphone
            MicrophoneInit();

            // Create memory stream to save audio into
            stream = new MemoryStream();
            stream.SetLength(0);

            // Write AMR header
            AMRWrapper.WriteAmrHeader(stream);

            // Create encoder
            encoder = new AMREncoder();

            // Start recording
            microphone.Start();
        }

        // For the Stop Recording button, stop the microphone, save the recording and
        // notify the caller

        public void EndRecord()
        {
            // Acts only while recording; otherwise nothing is saved and RecordCompleted is not
            // raised.
            if (microphone != null && microphone.State == MicrophoneState.Started)
            {
                // Stop microphone recording
                microphone.Stop();

                // Destory microphone
                MicrophoneDestroy();

                // Close all encoder
                encoder.EncodeExit();

                // SaveFile fills this with the bare file name; the returned path is "Records/"
                // plus that name.
                string fileName = "";
                // Save audio stream to isolated storage
                string file_path = SaveFile(ref fileName);

                if (RecordCompleted != null)
                {
                    RecordCompleted(file_path, fileName);
                }
            }
        }

        /// <summary>
        /// Discards the recording: nothing is saved and RecordCompleted is not raised.
        /// </summary>
        public void CancelRecord()
        {
            if (microphone != null && microphone.State == MicrophoneState.Started)
            {
                // Stop microphone recording
                microphone.Stop();

                // Destory microphone
                MicrophoneDestroy();
            }
        }

        private string SaveFile(ref string filename)
        {
            string file_path = string.Empty;

            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.DirectoryExists(recordDir))
                {
                    store.CreateDirectory(recordDir);
                }

                // The name is built from the current time in file-time ticks.
                filename = DateTime.Now.ToFileTime() + ".amr";
                file_path = recordDir + "/" + filename;

                using (var file = store.CreateFile(file_path))
                {
                    // Write the audio buffers stored in stream to the file in isolated storage
                    stream.Seek(0, 0);
                    // The whole recording, header included, is copied from the start of the
                    // stream.
                    byte[] buf = new byte[stream.Length];
                    stream.Read(buf, 0, buf.Length);
                    file.Write(buf, 0, buf.Length);
                }
            }

            return file_path;
        }

        #region IDisposable Members
        protected virtual void Dispose(bool disposing)
        {
            if (disposing && stream != null)
            {
                stream.Close();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
