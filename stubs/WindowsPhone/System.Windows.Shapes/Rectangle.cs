// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Shapes.Rectangle.
namespace System.Windows.Shapes
{
    public sealed partial class Rectangle : Shape
    {
        public double RadiusX { get; set; }
        public double RadiusY { get; set; }
    }
}
