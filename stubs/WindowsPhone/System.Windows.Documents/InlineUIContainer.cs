// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Documents.InlineUIContainer.
using System.Windows.Markup;

namespace System.Windows.Documents
{
    [ContentProperty("Child")]
    public sealed partial class InlineUIContainer : Inline
    {
        public UIElement Child { get; set; }
    }
}
