// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.DependencyObjectCollection.
namespace System.Windows
{
    public partial class DependencyObjectCollection<T> : PresentationFrameworkCollection<T>
    {
    }
}
