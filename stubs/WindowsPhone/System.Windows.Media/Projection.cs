// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Media.Projection.
namespace System.Windows.Media
{
    public abstract partial class Projection : DependencyObject
    {
    }
}
