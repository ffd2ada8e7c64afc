// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Documents.BlockCollection.
using System.Linq;

namespace System.Windows.Documents
{
    public sealed partial class BlockCollection : TextElementCollection<Block>
    {
        internal BlockCollection(DependencyObject holder) : base(holder) { }
        internal string PlainText { get { return string.Join("\n", this.Select(b => b.PlainText)); } }
    }
}
