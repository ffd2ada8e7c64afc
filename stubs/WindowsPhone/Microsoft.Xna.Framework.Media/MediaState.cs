// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Xna.Framework.Media.MediaState.
namespace Microsoft.Xna.Framework.Media
{
    public enum MediaState
    {
        Stopped = 0,
        Playing = 1,
        Paused = 2,
    }
}
