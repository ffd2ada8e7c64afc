// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Media.Geometry.
namespace System.Windows.Media
{
    public partial class Geometry : DependencyObject
    {
        public Transform Transform { get; set; }
        public Rect Bounds { get { return new Rect(); } }
    }
}
