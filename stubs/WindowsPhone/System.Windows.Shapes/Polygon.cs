// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Shapes.Polygon.
using System.Windows.Media;

namespace System.Windows.Shapes
{
    public sealed partial class Polygon : Shape
    {
        public static readonly DependencyProperty PointsProperty = DependencyProperty.Register("Points", typeof(PointCollection), typeof(Polygon), new PropertyMetadata(null));
        public Polygon() { Points = new PointCollection(); }
        public PointCollection Points { get { return (PointCollection)GetValue(PointsProperty); } set { SetValue(PointsProperty, value); } }
    }
}
