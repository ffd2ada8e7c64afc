// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Threading.DispatcherTimer.
// Ticks on the UI thread, for the application that started it (an app that has closed and given way to a
// new one in the same process ticks no more, as its process would have ended).
using System.Threading;

namespace System.Windows.Threading
{
    public partial class DispatcherTimer
    {
        Timer timer;
        int generation;
        Application app;

        public TimeSpan Interval { get; set; }
        public bool IsEnabled { get; private set; }
        public event EventHandler Tick;

        public void Start()
        {
            lock (this)
            {
                Stop();
                IsEnabled = true;
                app = Application.Current;
                var gen = ++generation;
                var ms = Math.Max(1, (long)Interval.TotalMilliseconds);
                timer = new Timer(_ => Dispatcher.UI.BeginInvoke(() => OnTick(gen)), null, ms, ms);
            }
        }

        public void Stop()
        {
            lock (this)
            {
                IsEnabled = false;
                generation++;
                if (timer != null) { timer.Dispose(); timer = null; }
            }
        }

        void OnTick(int gen)
        {
            if (!IsEnabled || gen != generation || app != Application.Current) return;
            var h = Tick;
            if (h != null) h(this, EventArgs.Empty);
        }
    }
}
