// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.BackgroundAudio.PlayState.
namespace Microsoft.Phone.BackgroundAudio
{
    public enum PlayState
    {
        Unknown = 0,
        Stopped = 1,
        Paused = 2,
        Playing = 3,
        BufferingStarted = 4,
        BufferingStopped = 5,
        TrackReady = 6,
        TrackEnded = 7,
        Rewinding = 8,
        FastForwarding = 9,
        Shutdown = 10,
        Error = 11,
    }
}
