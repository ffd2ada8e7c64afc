// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Documents.InlineCollection.
using System.Linq;

namespace System.Windows.Documents
{
    public sealed partial class InlineCollection : TextElementCollection<Inline>
    {
        internal InlineCollection(DependencyObject holder) : base(holder) { }
        internal string PlainText { get { return string.Concat(this.Select(i => i.PlainText)); } }
    }
}
