// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Media.Imaging.BitmapImage.
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace System.Windows.Media.Imaging
{
    /// <summary>UriSource: an application resource is decoded at once; an http(s) address is fetched and
    /// decoded in the background. ImageOpened/ImageFailed fire on the UI thread.</summary>
    public sealed partial class BitmapImage : BitmapSource
    {
        public static readonly DependencyProperty UriSourceProperty = DependencyProperty.Register("UriSource", typeof(Uri), typeof(BitmapImage), new PropertyMetadata(null, OnUriSourceChanged));
        public static readonly DependencyProperty CreateOptionsProperty = DependencyProperty.Register("CreateOptions", typeof(BitmapCreateOptions), typeof(BitmapImage), new PropertyMetadata(BitmapCreateOptions.DelayCreation));

        static readonly HttpClient http = new HttpClient();

        public BitmapImage() { }
        public BitmapImage(Uri uriSource) { UriSource = uriSource; }

        public Uri UriSource { get { return (Uri)GetValue(UriSourceProperty); } set { SetValue(UriSourceProperty, value); } }
        public BitmapCreateOptions CreateOptions { get { return (BitmapCreateOptions)GetValue(CreateOptionsProperty); } set { SetValue(CreateOptionsProperty, value); } }
        /// <summary>
        /// Both sizes are only stored and decoding ignores them, unlike the phone runtime, which
        /// decodes to them.
        /// </summary>
        public int DecodePixelWidth { get; set; }
        public int DecodePixelHeight { get; set; }

        public event EventHandler<RoutedEventArgs> ImageOpened;
        public event EventHandler<ExceptionRoutedEventArgs> ImageFailed;
        public event EventHandler<DownloadProgressEventArgs> DownloadProgress;

        public BitmapImage(Uri uriSource, bool unused) : this(uriSource) { }

        public override void SetSource(Stream streamSource)
        {
            try { base.SetSource(streamSource); }
            catch (Exception ex)
            {
                OnDecoded(ex);
                RaiseOpenedOrFailed(ex);
                throw;
            }
            RaiseOpenedOrFailed(null);
        }

        static void OnUriSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var bi = (BitmapImage)d;
            var uri = e.NewValue as Uri;
            if (uri == null) return;
            if (uri.IsAbsoluteUri && (uri.Scheme == "http" || uri.Scheme == "https"))
            {
                Task.Run(async () =>
                {
                    Exception error = null;
                    int[] pixels = null;
                    int w = 0, h = 0;
                    try
                    {
                        var bytes = await http.GetByteArrayAsync(uri).ConfigureAwait(false);
                        pixels = Decode(new MemoryStream(bytes), out w, out h);
                    }
                    catch (Exception ex) { error = ex; }
                    bi.Dispatcher.BeginInvoke(() => bi.Finish(uri, pixels, w, h, error));
                });
                return;
            }
            try
            {
                var info = Application.GetResourceStream(uri.IsAbsoluteUri ? new Uri(uri.AbsolutePath, UriKind.Relative) : uri);
                if (info == null) throw new FileNotFoundException("No resource " + uri.OriginalString);
                int w, h;
                using (info.Stream)
                {
                    var pixels = Decode(info.Stream, out w, out h);
                    bi.Finish(uri, pixels, w, h, null);
                }
            }
            catch (Exception ex) { bi.Finish(uri, null, 0, 0, ex); }
        }

        void Finish(Uri uri, int[] pixels, int w, int h, Exception error)
        {
            if (!Equals(UriSource, uri)) return;
            if (error == null) SetPixels(pixels, w, h);
            OnDecoded(error);
            // Fires once at 100 after decoding, where the phone runtime reports progress as bytes
            // arrive.
            if (error == null) { var p = DownloadProgress; if (p != null) Dispatcher.BeginInvoke(() => p(this, new DownloadProgressEventArgs(100))); }
            RaiseOpenedOrFailed(error);
        }

        void RaiseOpenedOrFailed(Exception error)
        {
            Dispatcher.BeginInvoke(() =>
            {
                if (error == null) { var h = ImageOpened; if (h != null) h(this, new RoutedEventArgs { OriginalSource = this }); }
                else { var f = ImageFailed; if (f != null) f(this, new ExceptionRoutedEventArgs(error) { OriginalSource = this }); }
            });
        }
    }
}
