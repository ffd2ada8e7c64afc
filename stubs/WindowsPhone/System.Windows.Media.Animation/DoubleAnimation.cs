// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Media.Animation.DoubleAnimation.
namespace System.Windows.Media.Animation
{
    public sealed partial class DoubleAnimation : Timeline
    {
        public static readonly DependencyProperty FromProperty = DependencyProperty.Register("From", typeof(double?), typeof(DoubleAnimation), new PropertyMetadata(null));
        public static readonly DependencyProperty ToProperty = DependencyProperty.Register("To", typeof(double?), typeof(DoubleAnimation), new PropertyMetadata(null));
        public static readonly DependencyProperty ByProperty = DependencyProperty.Register("By", typeof(double?), typeof(DoubleAnimation), new PropertyMetadata(null));
        public static readonly DependencyProperty EasingFunctionProperty = DependencyProperty.Register("EasingFunction", typeof(IEasingFunction), typeof(DoubleAnimation), new PropertyMetadata(null));

        public double? From { get { return (double?)GetValue(FromProperty); } set { SetValue(FromProperty, value); } }
        public double? To { get { return (double?)GetValue(ToProperty); } set { SetValue(ToProperty, value); } }
        public double? By { get { return (double?)GetValue(ByProperty); } set { SetValue(ByProperty, value); } }
        public IEasingFunction EasingFunction { get { return (IEasingFunction)GetValue(EasingFunctionProperty); } set { SetValue(EasingFunctionProperty, value); } }

        internal override object FinalValue(object current)
        {
            if (AutoReverse) return From.HasValue ? (object)From.Value : DependencyProperty.UnsetValue;
            if (To.HasValue) return To.Value;
            if (By.HasValue) return (From ?? (current is double ? (double)current : 0)) + By.Value;
            return DependencyProperty.UnsetValue;
        }
    }
}
