// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Documents.TextElementCollection.
namespace System.Windows.Documents
{
    public partial class TextElementCollection<T> : PresentationFrameworkCollection<T> where T : TextElement
    {
        readonly DependencyObject holder;
        internal TextElementCollection(DependencyObject holder) { this.holder = holder; }

        internal override void OnAdded(T item, int index) { item.Holder = holder; item.NotifyTextChanged(); }
        internal override void OnRemoved(T item, int index) { item.Holder = null; Notify(); }
        internal override void OnCleared(T[] old) { foreach (var i in old) i.Holder = null; Notify(); }

        void Notify()
        {
            var te = holder as TextElement;
            if (te != null) te.NotifyTextChanged();
            var tb = holder as System.Windows.Controls.TextBlock;
            if (tb != null) tb.OnInlinesChanged();
        }
    }
}
