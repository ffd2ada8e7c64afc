// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Shapes.Line.
namespace System.Windows.Shapes
{
    public sealed partial class Line : Shape
    {
        public double X1 { get; set; }
        public double Y1 { get; set; }
        public double X2 { get; set; }
        public double Y2 { get; set; }
    }
}
