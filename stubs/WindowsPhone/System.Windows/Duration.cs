// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Duration.
namespace System.Windows
{
    public struct Duration
    {
        bool automatic;
        public Duration(TimeSpan timeSpan) { TimeSpan = timeSpan; HasTimeSpan = true; automatic = false; }
        /// <summary>
        /// Zero when HasTimeSpan is false; Silverlight throws.
        /// </summary>
        public TimeSpan TimeSpan { get; private set; }
        public bool HasTimeSpan { get; private set; }
        public static Duration Automatic { get { return new Duration { automatic = true }; } }
        public static Duration Forever { get { return new Duration(); } }
        public static implicit operator Duration(TimeSpan timeSpan) { return new Duration(timeSpan); }
    }
}
