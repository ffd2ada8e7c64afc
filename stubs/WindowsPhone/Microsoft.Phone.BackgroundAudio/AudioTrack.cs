// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.BackgroundAudio.AudioTrack.
using System;

namespace Microsoft.Phone.BackgroundAudio
{
    public partial class AudioTrack
    {
        public AudioTrack() { }

        public AudioTrack(Uri source, string title, string artist, string album, Uri albumArt, string tag, EnabledPlayerControls enabledControls)
        {
            Source = source;
            Title = title;
            Artist = artist;
            Album = album;
            AlbumArt = albumArt;
            Tag = tag;
            PlayerControls = enabledControls;
        }

        public Uri Source { get; set; }
        public string Title { get; set; }
        public string Artist { get; set; }
        public string Album { get; set; }
        public Uri AlbumArt { get; set; }
        public string Tag { get; set; }
        public EnabledPlayerControls PlayerControls { get; set; }
        public TimeSpan Duration { get; set; }
    }
}
