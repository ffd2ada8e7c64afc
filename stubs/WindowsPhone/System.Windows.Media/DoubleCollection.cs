// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Media.DoubleCollection.
namespace System.Windows.Media
{
    public sealed partial class DoubleCollection : PresentationFrameworkCollection<double>
    {
    }
}
