// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Media.PointCollection.
namespace System.Windows.Media
{
    public sealed partial class PointCollection : PresentationFrameworkCollection<Point>
    {
    }
}
