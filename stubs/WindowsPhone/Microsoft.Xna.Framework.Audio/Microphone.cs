// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Xna.Framework.Audio.Microphone: delivers silent 16 kHz 16-bit mono buffers while started (BufferReady is raised from FrameworkDispatcher.Update, as in XNA).
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Audio
{
    public sealed partial class Microphone
    {
        private static readonly Microphone defaultMicrophone = new Microphone();
        private static readonly object sync = new object();

        private TimeSpan bufferDuration = TimeSpan.FromSeconds(1);
        private DateTime startedAt;
        private long deliveredBuffers;
        private int pendingBytes;

        public static Microphone Default { get { return defaultMicrophone; } }
        public static IList<Microphone> All { get { return new List<Microphone> { defaultMicrophone }; } }

        public string Name { get { return "Microphone"; } }
        public int SampleRate { get { return 16000; } }
        public MicrophoneState State { get; private set; } = MicrophoneState.Stopped;

        public TimeSpan BufferDuration
        {
            get { return bufferDuration; }
            set
            {
                if (value.TotalMilliseconds < 100 || value.TotalMilliseconds > 1000 || value.TotalMilliseconds % 10 != 0)
                    throw new ArgumentOutOfRangeException("BufferDuration");
                bufferDuration = value;
            }
        }

        public event EventHandler<EventArgs> BufferReady;

        public int GetSampleSizeInBytes(TimeSpan duration)
        {
            return (int)(duration.TotalSeconds * SampleRate) * 2;
        }

        public TimeSpan GetSampleDuration(int sizeInBytes)
        {
            return TimeSpan.FromSeconds(sizeInBytes / 2.0 / SampleRate);
        }

        public void Start()
        {
            lock (sync)
            {
                if (State == MicrophoneState.Started) return;
                State = MicrophoneState.Started;
                startedAt = DateTime.UtcNow;
                deliveredBuffers = 0;
                pendingBytes = 0;
            }
        }

        public void Stop()
        {
            lock (sync) State = MicrophoneState.Stopped;
        }

        /// <summary>Fills the buffer with silence; returns the bytes of captured audio handed over.</summary>
        public int GetData(byte[] buffer)
        {
            if (buffer == null) throw new ArgumentNullException("buffer");
            return GetData(buffer, 0, buffer.Length);
        }

        public int GetData(byte[] buffer, int offset, int count)
        {
            lock (sync)
            {
                int n = Math.Min(count, pendingBytes);
                Array.Clear(buffer, offset, n);
                pendingBytes -= n;
                return n;
            }
        }

        internal static void Pump()
        {
            var m = defaultMicrophone;
            bool ready = false;
            lock (sync)
            {
                if (m.State != MicrophoneState.Started) return;
                long due = (long)((DateTime.UtcNow - m.startedAt).Ticks / m.bufferDuration.Ticks);
                if (due > m.deliveredBuffers)
                {
                    m.deliveredBuffers++;
                    m.pendingBytes = m.GetSampleSizeInBytes(m.bufferDuration);
                    ready = true;
                }
            }
            if (ready)
            {
                var h = m.BufferReady;
                if (h != null) h(m, EventArgs.Empty);
            }
        }
    }
}
