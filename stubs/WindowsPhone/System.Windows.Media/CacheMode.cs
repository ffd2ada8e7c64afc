// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Media.CacheMode.
namespace System.Windows.Media
{
    public partial class CacheMode : DependencyObject
    {
    }
}
