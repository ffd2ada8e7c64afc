// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Media.Animation.SplineColorKeyFrame.
namespace System.Windows.Media.Animation
{
    public sealed partial class SplineColorKeyFrame : ColorKeyFrame
    {
    }
}
