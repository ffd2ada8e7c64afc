// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Tasks.MediaPlayerLauncher: records the media it was asked to play.
using System;

namespace Microsoft.Phone.Tasks
{
    public partial class MediaPlayerLauncher
    {
        public Uri Media { get; set; }
        public MediaPlaybackControls Controls { get; set; } = MediaPlaybackControls.All;
        public MediaLocationType Location { get; set; }

        public void Show() { TaskHost.Record(this); }

        public override string ToString() { return "MediaPlayerLauncher " + Media + " Controls=" + Controls; }
    }
}
