// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Controls.MediaElement.
using System.IO;
using System.Windows.Media;

namespace System.Windows.Controls
{
    /// <summary>Nothing is heard: Play plays at once to the end (MediaEnded is queued on the UI thread).</summary>
    public sealed partial class MediaElement : FrameworkElement
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(Uri), typeof(MediaElement), new PropertyMetadata(null));
        public static readonly DependencyProperty AutoPlayProperty = DependencyProperty.Register("AutoPlay", typeof(bool), typeof(MediaElement), new PropertyMetadata(true));

        Stream stream;

        public Uri Source { get { return (Uri)GetValue(SourceProperty); } set { stream = null; SetValue(SourceProperty, value); CurrentState = value == null ? MediaElementState.Closed : MediaElementState.Stopped; } }
        public bool AutoPlay { get { return (bool)GetValue(AutoPlayProperty); } set { SetValue(AutoPlayProperty, value); } }
        public MediaElementState CurrentState { get; private set; }

        public event RoutedEventHandler MediaEnded;
        public event EventHandler<ExceptionRoutedEventArgs> MediaFailed;

        public void SetSource(Stream source)
        {
            stream = source;
            CurrentState = MediaElementState.Stopped;
            if (AutoPlay) Play();
        }

        public void Play()
        {
            if (stream == null && Source == null) return;
            CurrentState = MediaElementState.Playing;
            Dispatcher.BeginInvoke(() =>
            {
                if (CurrentState != MediaElementState.Playing) return;
                CurrentState = MediaElementState.Stopped;
                var h = MediaEnded; if (h != null) h(this, new RoutedEventArgs { OriginalSource = this });
            });
        }

        public void Stop() { if (CurrentState != MediaElementState.Closed) CurrentState = MediaElementState.Stopped; }
    }
}
