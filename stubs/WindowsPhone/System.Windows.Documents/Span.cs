// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Documents.Span.
using System.Windows.Markup;

namespace System.Windows.Documents
{
    [ContentProperty("Inlines")]
    public partial class Span : Inline
    {
        public Span() { Inlines = new InlineCollection(this); }
        public InlineCollection Inlines { get; private set; }
        internal override string PlainText { get { return Inlines.PlainText; } }
    }
}
