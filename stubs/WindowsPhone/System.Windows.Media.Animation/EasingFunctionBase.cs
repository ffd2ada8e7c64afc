// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Media.Animation.EasingFunctionBase.
namespace System.Windows.Media.Animation
{
    public abstract partial class EasingFunctionBase : DependencyObject, IEasingFunction
    {
        public EasingMode EasingMode { get; set; }
        public double Ease(double normalizedTime) { return normalizedTime; }
    }
}
