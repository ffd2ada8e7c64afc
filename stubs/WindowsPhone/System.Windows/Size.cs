// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Size.
namespace System.Windows
{
    public struct Size
    {
        public Size(double width, double height) { Width = width; Height = height; }
        public double Width { get; set; }
        public double Height { get; set; }
        public static Size Empty { get { return new Size(double.NegativeInfinity, double.NegativeInfinity); } }
        public bool IsEmpty { get { return Width < 0; } }
        public override string ToString() { return Width + "," + Height; }
    }
}
