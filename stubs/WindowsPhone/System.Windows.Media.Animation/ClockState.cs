// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Media.Animation.ClockState.
namespace System.Windows.Media.Animation
{
    public enum ClockState { Active = 0, Filling = 1, Stopped = 2 }
}
