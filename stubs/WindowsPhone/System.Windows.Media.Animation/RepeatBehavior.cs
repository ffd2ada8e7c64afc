// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Media.Animation.RepeatBehavior.
namespace System.Windows.Media.Animation
{
    public struct RepeatBehavior
    {
        public RepeatBehavior(double count) : this() { Count = count; HasCount = true; }
        public RepeatBehavior(TimeSpan duration) : this() { Duration = duration; HasDuration = true; }
        public double Count { get; private set; }
        public TimeSpan Duration { get; private set; }
        public bool HasCount { get; private set; }
        public bool HasDuration { get; private set; }
        public static RepeatBehavior Forever { get { return new RepeatBehavior(); } }
    }
}
