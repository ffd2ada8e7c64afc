// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Documents.LineBreak.
namespace System.Windows.Documents
{
    public sealed partial class LineBreak : Inline
    {
        internal override string PlainText { get { return "\n"; } }
    }
}
