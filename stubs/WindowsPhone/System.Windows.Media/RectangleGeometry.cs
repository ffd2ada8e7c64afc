// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Media.RectangleGeometry.
namespace System.Windows.Media
{
    public sealed partial class RectangleGeometry : Geometry
    {
        public static readonly DependencyProperty RectProperty = DependencyProperty.Register("Rect", typeof(Rect), typeof(RectangleGeometry), new PropertyMetadata(new Rect()));
        public Rect Rect { get { return (Rect)GetValue(RectProperty); } set { SetValue(RectProperty, value); } }
        public double RadiusX { get; set; }
        public double RadiusY { get; set; }
    }
}
