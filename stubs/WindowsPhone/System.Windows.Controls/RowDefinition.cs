// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Controls.RowDefinition.
namespace System.Windows.Controls
{
    public sealed partial class RowDefinition : DependencyObject
    {
        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height", typeof(GridLength), typeof(RowDefinition), new PropertyMetadata(new GridLength(1, GridUnitType.Star)));
        public GridLength Height { get { return (GridLength)GetValue(HeightProperty); } set { SetValue(HeightProperty, value); } }
        public double MinHeight { get; set; }
        public double MaxHeight { get; set; }
        /// <summary>
        /// Star and Auto rows give 0, not their laid-out height.
        /// </summary>
        public double ActualHeight { get { return Height.IsAbsolute ? Height.Value : 0; } }
    }
}
