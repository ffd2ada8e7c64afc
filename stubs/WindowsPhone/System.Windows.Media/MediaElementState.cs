// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Media.MediaElementState.
namespace System.Windows.Media
{
    public enum MediaElementState { Closed = 0, Opening = 1, Buffering = 4, Playing = 3, Paused = 2, Stopped = 5, Individualizing = 6, AcquiringLicense = 7 }
}
