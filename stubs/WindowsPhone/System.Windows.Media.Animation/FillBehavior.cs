// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Media.Animation.FillBehavior.
namespace System.Windows.Media.Animation
{
    public enum FillBehavior { HoldEnd = 0, Stop = 1 }
}
