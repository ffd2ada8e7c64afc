// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Media.Animation.ColorAnimation.
namespace System.Windows.Media.Animation
{
    public sealed partial class ColorAnimation : Timeline
    {
        public Color? From { get; set; }
        public Color? To { get; set; }
        public Color? By { get; set; }
        public IEasingFunction EasingFunction { get; set; }
        internal override object FinalValue(object current) { return To.HasValue && !AutoReverse ? (object)To.Value : DependencyProperty.UnsetValue; }
    }
}
