// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Documents.Underline.
namespace System.Windows.Documents
{
    public sealed partial class Underline : Span
    {
        public Underline() { TextDecorations = System.Windows.TextDecorations.Underline; }
    }
}
