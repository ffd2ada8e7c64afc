// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.BackgroundAudio.EnabledPlayerControls.
using System;

namespace Microsoft.Phone.BackgroundAudio
{
    [Flags]
    public enum EnabledPlayerControls : long
    {
        None = 0,
        SkipNext = 1,
        SkipPrevious = 2,
        FastForward = 4,
        Rewind = 8,
        Pause = 16,
        All = 31,
    }
}
