// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Controls.ColumnDefinition.
namespace System.Windows.Controls
{
    public sealed partial class ColumnDefinition : DependencyObject
    {
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(GridLength), typeof(ColumnDefinition), new PropertyMetadata(new GridLength(1, GridUnitType.Star)));
        public GridLength Width { get { return (GridLength)GetValue(WidthProperty); } set { SetValue(WidthProperty, value); } }
        public double MinWidth { get; set; }
        public double MaxWidth { get; set; }
        /// <summary>
        /// Only a pixel Width is reported and star or Auto gives 0, where the phone reports the
        /// width found by layout.
        /// </summary>
        public double ActualWidth { get { return Width.IsAbsolute ? Width.Value : 0; } }
    }
}
