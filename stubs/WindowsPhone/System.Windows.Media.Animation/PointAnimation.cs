// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Media.Animation.PointAnimation.
namespace System.Windows.Media.Animation
{
    public sealed partial class PointAnimation : Timeline
    {
        public Point? From { get; set; }
        public Point? To { get; set; }
        public Point? By { get; set; }
        public IEasingFunction EasingFunction { get; set; }
        internal override object FinalValue(object current) { return To.HasValue && !AutoReverse ? (object)To.Value : DependencyProperty.UnsetValue; }
    }
}
