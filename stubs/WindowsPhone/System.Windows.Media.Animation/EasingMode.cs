// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Media.Animation.EasingMode.
namespace System.Windows.Media.Animation
{
    public enum EasingMode { EaseOut = 0, EaseIn = 1, EaseInOut = 2 }
}
