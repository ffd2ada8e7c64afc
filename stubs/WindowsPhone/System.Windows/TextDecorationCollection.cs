// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.TextDecorationCollection.
namespace System.Windows
{
    public sealed partial class TextDecorationCollection
    {
        internal TextDecorationCollection() { }
    }
}
