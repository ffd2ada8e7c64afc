// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Media.Animation.EasingColorKeyFrame.
namespace System.Windows.Media.Animation
{
    public sealed partial class EasingColorKeyFrame : ColorKeyFrame
    {
        public IEasingFunction EasingFunction { get; set; }
    }
}
