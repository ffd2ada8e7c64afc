// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Media.TransformCollection.
namespace System.Windows.Media
{
    public sealed partial class TransformCollection : PresentationFrameworkCollection<Transform>
    {
    }
}
