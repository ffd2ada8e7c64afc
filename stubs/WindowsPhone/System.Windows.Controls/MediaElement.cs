// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Controls.MediaElement.
using System.IO;
using System.Windows.Media;

namespace System.Windows.Controls
{
    /// <summary>No sound is played: Play goes to Playing and the media ends at once (MediaEnded, queued on the UI thread).</summary>
    public sealed partial class MediaElement : FrameworkElement
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(Uri), typeof(MediaElement), new PropertyMetadata(null, OnSourceChanged));
        public static readonly DependencyProperty AutoPlayProperty = DependencyProperty.Register("AutoPlay", typeof(bool), typeof(MediaElement), new PropertyMetadata(true));
        public static readonly DependencyProperty VolumeProperty = DependencyProperty.Register("Volume", typeof(double), typeof(MediaElement), new PropertyMetadata(0.5));

        MediaElementState state = MediaElementState.Closed;
        int playCount;
        Stream stream;

        public Uri Source { get { return (Uri)GetValue(SourceProperty); } set { SetValue(SourceProperty, value); } }
        public bool AutoPlay { get { return (bool)GetValue(AutoPlayProperty); } set { SetValue(AutoPlayProperty, value); } }
        public double Volume { get { return (double)GetValue(VolumeProperty); } set { SetValue(VolumeProperty, value); } }
        public MediaElementState CurrentState { get { return state; } }
        public TimeSpan Position { get; set; }

        public event RoutedEventHandler MediaOpened;
        public event RoutedEventHandler MediaEnded;
        public event EventHandler<ExceptionRoutedEventArgs> MediaFailed;
        public event RoutedEventHandler CurrentStateChanged;

        static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var m = (MediaElement)d;
            m.stream = null;
            m.Open(e.NewValue != null);
        }

        public void SetSource(Stream stream)
        {
            this.stream = stream;
            Open(stream != null);
        }

        void Open(bool has)
        {
            playCount++;
            if (!has) { SetState(MediaElementState.Closed); return; }
            SetState(MediaElementState.Opening);
            var count = playCount;
            Dispatcher.BeginInvoke(() =>
            {
                if (count != playCount) return;
                SetState(MediaElementState.Stopped);
                var h = MediaOpened;
                if (h != null) h(this, new RoutedEventArgs { OriginalSource = this });
                if (AutoPlay) Play();
            });
        }

        public void Play()
        {
            if (Source == null && stream == null) return;
            var count = ++playCount;
            SetState(MediaElementState.Playing);
            // Playback ends on the next dispatcher turn and Position never moves. On the phone the
            // media is actually played, and MediaEnded comes only when it runs out.
            Dispatcher.BeginInvoke(() =>
            {
                if (count != playCount || state != MediaElementState.Playing) return;
                SetState(MediaElementState.Stopped);
                var h = MediaEnded;
                if (h != null) h(this, new RoutedEventArgs { OriginalSource = this });
            });
        }

        public void Pause() { if (state == MediaElementState.Playing) { playCount++; SetState(MediaElementState.Paused); } }

        public void Stop() { playCount++; if (state != MediaElementState.Closed) SetState(MediaElementState.Stopped); Position = TimeSpan.Zero; }

        void SetState(MediaElementState s)
        {
            if (state == s) return;
            state = s;
            var h = CurrentStateChanged;
            if (h != null) h(this, new RoutedEventArgs { OriginalSource = this });
        }
    }
}
