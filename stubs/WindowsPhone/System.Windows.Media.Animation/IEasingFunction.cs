// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Media.Animation.IEasingFunction.
namespace System.Windows.Media.Animation
{
    public interface IEasingFunction
    {
        double Ease(double normalizedTime);
    }
}
