// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Shapes.Path.
using System.Windows.Media;

namespace System.Windows.Shapes
{
    public sealed partial class Path : Shape
    {
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data", typeof(Geometry), typeof(Path), new PropertyMetadata(null));
        public Geometry Data { get { return (Geometry)GetValue(DataProperty); } set { SetValue(DataProperty, value); } }
    }
}
