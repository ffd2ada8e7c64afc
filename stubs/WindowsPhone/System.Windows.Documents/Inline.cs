// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Documents.Inline.
namespace System.Windows.Documents
{
    public abstract partial class Inline : TextElement
    {
        public TextDecorationCollection TextDecorations { get; set; }
    }
}
