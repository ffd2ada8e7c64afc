// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Media.Animation.Timeline.
namespace System.Windows.Media.Animation
{
    public abstract partial class Timeline : DependencyObject
    {
        public static readonly DependencyProperty DurationProperty = DependencyProperty.Register("Duration", typeof(Duration), typeof(Timeline), new PropertyMetadata(Duration.Automatic));
        public static readonly DependencyProperty BeginTimeProperty = DependencyProperty.Register("BeginTime", typeof(TimeSpan?), typeof(Timeline), new PropertyMetadata(TimeSpan.Zero));
        public static readonly DependencyProperty AutoReverseProperty = DependencyProperty.Register("AutoReverse", typeof(bool), typeof(Timeline), new PropertyMetadata(false));
        public static readonly DependencyProperty RepeatBehaviorProperty = DependencyProperty.Register("RepeatBehavior", typeof(RepeatBehavior), typeof(Timeline), new PropertyMetadata(new RepeatBehavior(1)));
        public static readonly DependencyProperty FillBehaviorProperty = DependencyProperty.Register("FillBehavior", typeof(FillBehavior), typeof(Timeline), new PropertyMetadata(FillBehavior.HoldEnd));
        public static readonly DependencyProperty SpeedRatioProperty = DependencyProperty.Register("SpeedRatio", typeof(double), typeof(Timeline), new PropertyMetadata(1.0));

        public Duration Duration { get { return (Duration)GetValue(DurationProperty); } set { SetValue(DurationProperty, value); } }
        public TimeSpan? BeginTime { get { return (TimeSpan?)GetValue(BeginTimeProperty); } set { SetValue(BeginTimeProperty, value); } }
        public bool AutoReverse { get { return (bool)GetValue(AutoReverseProperty); } set { SetValue(AutoReverseProperty, value); } }
        public RepeatBehavior RepeatBehavior { get { return (RepeatBehavior)GetValue(RepeatBehaviorProperty); } set { SetValue(RepeatBehaviorProperty, value); } }
        public FillBehavior FillBehavior { get { return (FillBehavior)GetValue(FillBehaviorProperty); } set { SetValue(FillBehaviorProperty, value); } }
        public double SpeedRatio { get { return (double)GetValue(SpeedRatioProperty); } set { SetValue(SpeedRatioProperty, value); } }

        public event EventHandler Completed;

        internal void RaiseCompleted()
        {
            var h = Completed;
            if (h != null) h(this, EventArgs.Empty);
        }

        /// <summary>The value the animation ends on, given the value before it; UnsetValue when it sets none.</summary>
        internal virtual object FinalValue(object current) { return DependencyProperty.UnsetValue; }
    }
}
