// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Media.Animation.BounceEase.
namespace System.Windows.Media.Animation
{
    public sealed partial class BounceEase : EasingFunctionBase
    {
        public int Bounces { get; set; }
        public double Bounciness { get; set; }
    }
}
