// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Documents.Paragraph.
using System.Windows.Markup;

namespace System.Windows.Documents
{
    [ContentProperty("Inlines")]
    public sealed partial class Paragraph : Block
    {
        public Paragraph() { Inlines = new InlineCollection(this); }
        public InlineCollection Inlines { get; private set; }
        internal override string PlainText { get { return Inlines.PlainText; } }
    }
}
