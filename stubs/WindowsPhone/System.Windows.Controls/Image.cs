// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Controls.Image.
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace System.Windows.Controls
{
    /// <summary>Nothing is drawn; ImageOpened/ImageFailed follow the bitmap source.</summary>
    public sealed partial class Image : FrameworkElement
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(ImageSource), typeof(Image), new PropertyMetadata(null, OnSourceChanged));
        public static readonly DependencyProperty StretchProperty = DependencyProperty.Register("Stretch", typeof(Stretch), typeof(Image), new PropertyMetadata(Stretch.Uniform));

        public ImageSource Source { get { return (ImageSource)GetValue(SourceProperty); } set { SetValue(SourceProperty, value); } }
        public Stretch Stretch { get { return (Stretch)GetValue(StretchProperty); } set { SetValue(StretchProperty, value); } }

        public event EventHandler<RoutedEventArgs> ImageOpened;
        public event EventHandler<ExceptionRoutedEventArgs> ImageFailed;

        static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var img = (Image)d;
            var old = e.OldValue as BitmapSource;
            if (old != null) old.Decoded -= img.OnDecoded;
            var bs = e.NewValue as BitmapSource;
            if (bs == null) return;
            if (bs.DecodeState != 0) img.Dispatcher.BeginInvoke(() => img.OnDecoded(bs, bs.DecodeError));
            else bs.Decoded += img.OnDecoded;
        }

        void OnDecoded(BitmapSource source, Exception error)
        {
            if (!ReferenceEquals(Source, source)) return;
            if (error == null) { var h = ImageOpened; if (h != null) h(this, new RoutedEventArgs { OriginalSource = this }); }
            else { var f = ImageFailed; if (f != null) f(this, new ExceptionRoutedEventArgs(error) { OriginalSource = this }); }
        }
    }
}
