// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Tasks.MediaPlaybackControls.
using System;

namespace Microsoft.Phone.Tasks
{
    [Flags]
    public enum MediaPlaybackControls
    {
        None = 0,
        Pause = 1,
        Stop = 2,
        FastForward = 4,
        Rewind = 8,
        Skip = 16,
        All = 31,
    }
}
