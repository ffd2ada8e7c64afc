// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Media.ImageSource.
namespace System.Windows.Media
{
    public abstract partial class ImageSource : DependencyObject
    {
    }
}
