// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Controls.ScrollViewer.
namespace System.Windows.Controls
{
    /// <summary>No layout runs, so the extent is what a host or the code sets (ScrollableHeight stays 0 until then).</summary>
    public sealed partial class ScrollViewer : ContentControl
    {
        public static readonly DependencyProperty HorizontalOffsetProperty = DependencyProperty.Register("HorizontalOffset", typeof(double), typeof(ScrollViewer), new PropertyMetadata(0.0));
        public static readonly DependencyProperty VerticalOffsetProperty = DependencyProperty.Register("VerticalOffset", typeof(double), typeof(ScrollViewer), new PropertyMetadata(0.0));
        public static readonly DependencyProperty ScrollableHeightProperty = DependencyProperty.Register("ScrollableHeight", typeof(double), typeof(ScrollViewer), new PropertyMetadata(0.0));
        public static readonly DependencyProperty ScrollableWidthProperty = DependencyProperty.Register("ScrollableWidth", typeof(double), typeof(ScrollViewer), new PropertyMetadata(0.0));
        public static readonly DependencyProperty ViewportHeightProperty = DependencyProperty.Register("ViewportHeight", typeof(double), typeof(ScrollViewer), new PropertyMetadata(0.0));
        public static readonly DependencyProperty ViewportWidthProperty = DependencyProperty.Register("ViewportWidth", typeof(double), typeof(ScrollViewer), new PropertyMetadata(0.0));
        public static readonly DependencyProperty ExtentHeightProperty = DependencyProperty.Register("ExtentHeight", typeof(double), typeof(ScrollViewer), new PropertyMetadata(0.0));
        public static readonly DependencyProperty ExtentWidthProperty = DependencyProperty.Register("ExtentWidth", typeof(double), typeof(ScrollViewer), new PropertyMetadata(0.0));
        public static readonly DependencyProperty HorizontalScrollBarVisibilityProperty = DependencyProperty.RegisterAttached("HorizontalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(ScrollViewer), new PropertyMetadata(ScrollBarVisibility.Disabled));
        public static readonly DependencyProperty VerticalScrollBarVisibilityProperty = DependencyProperty.RegisterAttached("VerticalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(ScrollViewer), new PropertyMetadata(ScrollBarVisibility.Visible));

        public double HorizontalOffset { get { return (double)GetValue(HorizontalOffsetProperty); } }
        public double VerticalOffset { get { return (double)GetValue(VerticalOffsetProperty); } }
        public double ScrollableHeight { get { return (double)GetValue(ScrollableHeightProperty); } }
        public double ScrollableWidth { get { return (double)GetValue(ScrollableWidthProperty); } }
        public double ViewportHeight { get { return (double)GetValue(ViewportHeightProperty); } }
        public double ViewportWidth { get { return (double)GetValue(ViewportWidthProperty); } }
        public double ExtentHeight { get { return (double)GetValue(ExtentHeightProperty); } }
        public double ExtentWidth { get { return (double)GetValue(ExtentWidthProperty); } }
        public ScrollBarVisibility HorizontalScrollBarVisibility { get { return (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty); } set { SetValue(HorizontalScrollBarVisibilityProperty, value); } }
        public ScrollBarVisibility VerticalScrollBarVisibility { get { return (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty); } set { SetValue(VerticalScrollBarVisibilityProperty, value); } }

        public static ScrollBarVisibility GetHorizontalScrollBarVisibility(DependencyObject element) { return (ScrollBarVisibility)element.GetValue(HorizontalScrollBarVisibilityProperty); }
        public static void SetHorizontalScrollBarVisibility(DependencyObject element, ScrollBarVisibility value) { element.SetValue(HorizontalScrollBarVisibilityProperty, value); }
        public static ScrollBarVisibility GetVerticalScrollBarVisibility(DependencyObject element) { return (ScrollBarVisibility)element.GetValue(VerticalScrollBarVisibilityProperty); }
        public static void SetVerticalScrollBarVisibility(DependencyObject element, ScrollBarVisibility value) { element.SetValue(VerticalScrollBarVisibilityProperty, value); }

        /// <summary>
        /// Until a host sets the size, every offset clamps to 0. After the host sets
        /// ScrollableHeight to 300, 500 gives 300 and -20 gives 0.
        /// </summary>
        public void ScrollToVerticalOffset(double offset) { SetValue(VerticalOffsetProperty, Math.Max(0, Math.Min(offset, ScrollableHeight))); }
        public void ScrollToHorizontalOffset(double offset) { SetValue(HorizontalOffsetProperty, Math.Max(0, Math.Min(offset, ScrollableWidth))); }

        /// <summary>Host hook (not phone API): sets how far the content reaches beyond the view, as a layout would.</summary>
        public void SetScrollableSize(double scrollableWidth, double scrollableHeight)
        {
            // Extent and viewport stay 0 here. On the phone, the scrollable size is the extent
            // minus the viewport.
            SetValue(ScrollableWidthProperty, scrollableWidth);
            SetValue(ScrollableHeightProperty, scrollableHeight);
        }
    }
}
