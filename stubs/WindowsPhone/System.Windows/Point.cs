// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Point.
namespace System.Windows
{
    public struct Point
    {
        public Point(double x, double y) { X = x; Y = y; }
        public double X { get; set; }
        public double Y { get; set; }
        public override string ToString() { return X + "," + Y; }
    }
}
