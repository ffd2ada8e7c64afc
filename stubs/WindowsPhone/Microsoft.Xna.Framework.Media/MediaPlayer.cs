// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Xna.Framework.Media.MediaPlayer: keeps its state; nothing plays.
namespace Microsoft.Xna.Framework.Media
{
    public static partial class MediaPlayer
    {
        public static MediaState State { get; private set; }

        public static void Pause() { if (State == MediaState.Playing) State = MediaState.Paused; }

        public static void Resume() { if (State == MediaState.Paused) State = MediaState.Playing; }

        public static void Stop() { State = MediaState.Stopped; }
    }
}
