// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Controls.MultiScaleImage.
using System.Windows.Media;

namespace System.Windows.Controls
{
    /// <summary>Keeps the viewport (origin and width in logical units, 1 = the whole image's width) and
    /// converts between element and logical points; the tiles are not fetched, nothing is drawn.</summary>
    public sealed partial class MultiScaleImage : FrameworkElement
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(MultiScaleTileSource), typeof(MultiScaleImage), new PropertyMetadata(null));
        public static readonly DependencyProperty ViewportOriginProperty = DependencyProperty.Register("ViewportOrigin", typeof(Point), typeof(MultiScaleImage), new PropertyMetadata(new Point(), OnViewportChanged));
        public static readonly DependencyProperty ViewportWidthProperty = DependencyProperty.Register("ViewportWidth", typeof(double), typeof(MultiScaleImage), new PropertyMetadata(1.0, OnViewportChanged));
        public static readonly DependencyProperty UseSpringsProperty = DependencyProperty.Register("UseSprings", typeof(bool), typeof(MultiScaleImage), new PropertyMetadata(true));

        public MultiScaleTileSource Source { get { return (MultiScaleTileSource)GetValue(SourceProperty); } set { SetValue(SourceProperty, value); } }
        public Point ViewportOrigin { get { return (Point)GetValue(ViewportOriginProperty); } set { SetValue(ViewportOriginProperty, value); } }
        public double ViewportWidth { get { return (double)GetValue(ViewportWidthProperty); } set { SetValue(ViewportWidthProperty, value); } }
        public double BlurFactor { get; set; }
        public bool UseSprings { get { return (bool)GetValue(UseSpringsProperty); } set { SetValue(UseSpringsProperty, value); } }
        public double AspectRatio { get { var s = Source; return s != null && s.ImageHeight != 0 ? (double)s.ImageWidth / s.ImageHeight : 1; } }

        public event RoutedEventHandler ViewportChanged;
        public event RoutedEventHandler MotionFinished;
        public event RoutedEventHandler ImageOpenSucceeded;
        public event EventHandler<ExceptionRoutedEventArgs> ImageOpenFailed;

        static void OnViewportChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var m = (MultiScaleImage)d;
            var h = m.ViewportChanged;
            if (h != null) h(m, new RoutedEventArgs { OriginalSource = m });
            // MotionFinished follows every viewport change at once. With springs on, the phone
            // raises it only when the animation settles.
            var f = m.MotionFinished;
            if (f != null) f(m, new RoutedEventArgs { OriginalSource = m });
        }

        double Scale { get { var w = ActualWidth; return w > 0 ? ViewportWidth / w : ViewportWidth; } }

        public Point ElementToLogicalPoint(Point elementPoint)
        {
            var o = ViewportOrigin;
            return new Point(o.X + elementPoint.X * Scale, o.Y + elementPoint.Y * Scale);
        }

        public Point LogicalToElementPoint(Point logicalPoint)
        {
            var o = ViewportOrigin;
            var s = Scale;
            return s == 0 ? new Point() : new Point((logicalPoint.X - o.X) / s, (logicalPoint.Y - o.Y) / s);
        }

        public void ZoomAboutLogicalPoint(double zoomIncrementFactor, double zoomCenterLogicalX, double zoomCenterLogicalY)
        {
            if (zoomIncrementFactor <= 0) return;
            var o = ViewportOrigin;
            ViewportWidth = ViewportWidth / zoomIncrementFactor;
            ViewportOrigin = new Point(zoomCenterLogicalX - (zoomCenterLogicalX - o.X) / zoomIncrementFactor,
                zoomCenterLogicalY - (zoomCenterLogicalY - o.Y) / zoomIncrementFactor);
        }
    }
}
