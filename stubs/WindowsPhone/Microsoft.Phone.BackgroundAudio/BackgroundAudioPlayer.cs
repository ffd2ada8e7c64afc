// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.BackgroundAudio.BackgroundAudioPlayer: keeps track, state and position in memory; nothing plays.
using System;

namespace Microsoft.Phone.BackgroundAudio
{
    public sealed partial class BackgroundAudioPlayer
    {
        private static readonly BackgroundAudioPlayer instance = new BackgroundAudioPlayer();
        private AudioTrack track;

        public static BackgroundAudioPlayer Instance { get { return instance; } }

        public PlayState PlayerState { get; private set; }
        public TimeSpan Position { get; set; }
        public double Volume { get; set; } = 0.85;

        public AudioTrack Track
        {
            get { return track; }
            set
            {
                track = value;
                Position = TimeSpan.Zero;
                SetState(value == null ? PlayState.Stopped : PlayState.TrackReady);
            }
        }

        public event EventHandler PlayStateChanged;

        public void Play()
        {
            if (track != null) SetState(PlayState.Playing);
        }

        public void Pause()
        {
            if (PlayerState == PlayState.Playing) SetState(PlayState.Paused);
        }

        public void Stop()
        {
            Position = TimeSpan.Zero;
            SetState(PlayState.Stopped);
        }

        public void Close()
        {
            track = null;
            Position = TimeSpan.Zero;
            SetState(PlayState.Shutdown);
            PlayerState = PlayState.Unknown;
        }

        private void SetState(PlayState state)
        {
            if (PlayerState == state) return;
            PlayerState = state;
            var h = PlayStateChanged;
            if (h != null) h(this, EventArgs.Empty);
        }
    }
}
