// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Media.Animation.ElasticEase.
namespace System.Windows.Media.Animation
{
    public sealed partial class ElasticEase : EasingFunctionBase
    {
        public int Oscillations { get; set; }
        public double Springiness { get; set; }
    }
}
