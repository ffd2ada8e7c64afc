// Stands in for the phone runtime (Windows Phone 7.1): System.Device.Location.GeoCoordinateWatcher. It reports the position a host or test sets with SetPosition (none: no data).
using System.Collections.Generic;
using System.Threading;

namespace System.Device.Location
{
    public partial class GeoCoordinateWatcher : IDisposable
    {
        private static readonly object sync = new object();
        private static readonly List<GeoCoordinateWatcher> started = new List<GeoCoordinateWatcher>();
        private static GeoPosition<GeoCoordinate> hostPosition;

        private GeoPosition<GeoCoordinate> position = new GeoPosition<GeoCoordinate>(DateTimeOffset.MinValue, GeoCoordinate.Unknown);
        private GeoPositionStatus status = GeoPositionStatus.Disabled;

        public GeoCoordinateWatcher() : this(GeoPositionAccuracy.Default) { }

        public GeoCoordinateWatcher(GeoPositionAccuracy desiredAccuracy) { DesiredAccuracy = desiredAccuracy; }

        public GeoPositionAccuracy DesiredAccuracy { get; private set; }
        /// <summary>
        /// Only stored: PositionChanged is never filtered by distance here, unlike the phone.
        /// </summary>
        public double MovementThreshold { get; set; }
        public GeoPositionStatus Status { get { return status; } }
        public GeoPosition<GeoCoordinate> Position { get { lock (sync) return position; } }

        public event EventHandler<GeoPositionChangedEventArgs<GeoCoordinate>> PositionChanged;
        public event EventHandler<GeoPositionStatusChangedEventArgs> StatusChanged;

        /// <summary>Host hook (not phone API): the position every started watcher reports from now on
        /// (stamped now); null means no fix.</summary>
        public static void SetPosition(GeoCoordinate location)
        {
            List<GeoCoordinateWatcher> watchers;
            lock (sync)
            {
                hostPosition = location == null ? null : new GeoPosition<GeoCoordinate>(DateTimeOffset.Now, location);
                watchers = new List<GeoCoordinateWatcher>(started);
            }
            foreach (var w in watchers) w.Update();
        }

        public void Start() { Start(false); }

        public void Start(bool suppressPermissionPrompt)
        {
            lock (sync)
            {
                if (!started.Contains(this)) started.Add(this);
            }
            SetStatus(GeoPositionStatus.Initializing);
            Update();
        }

        public bool TryStart(bool suppressPermissionPrompt, TimeSpan timeout)
        {
            // The timeout is ignored and this always returns true; the phone returns false when
            // the source does not start in time.
            Start(suppressPermissionPrompt);
            return true;
        }

        public void Stop()
        {
            lock (sync) started.Remove(this);
            SetStatus(GeoPositionStatus.Disabled);
        }

        private void Update()
        {
            GeoPosition<GeoCoordinate> p;
            lock (sync) p = hostPosition;
            if (p == null)
            {
                SetStatus(GeoPositionStatus.NoData);
                return;
            }
            lock (sync) position = p;
            SetStatus(GeoPositionStatus.Ready);
            var h = PositionChanged;
            if (h != null) h(this, new GeoPositionChangedEventArgs<GeoCoordinate>(p));
        }

        private void SetStatus(GeoPositionStatus value)
        {
            if (status == value) return;
            status = value;
            var h = StatusChanged;
            if (h != null) h(this, new GeoPositionStatusChangedEventArgs(value));
        }

        public void Dispose() { Stop(); }
    }
}
