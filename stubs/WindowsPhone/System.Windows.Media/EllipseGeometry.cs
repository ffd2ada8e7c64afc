// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Media.EllipseGeometry.
namespace System.Windows.Media
{
    public sealed partial class EllipseGeometry : Geometry
    {
        public Point Center { get; set; }
        public double RadiusX { get; set; }
        public double RadiusY { get; set; }
    }
}
