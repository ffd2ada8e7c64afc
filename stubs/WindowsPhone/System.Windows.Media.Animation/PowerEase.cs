// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Media.Animation.PowerEase.
namespace System.Windows.Media.Animation
{
    public sealed partial class PowerEase : EasingFunctionBase
    {
        public double Power { get; set; }
    }
}
