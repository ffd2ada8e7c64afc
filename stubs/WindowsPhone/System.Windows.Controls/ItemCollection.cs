// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Controls.ItemCollection.
using System.Collections.Specialized;

namespace System.Windows.Controls
{
    /// <summary>The items of an ItemsControl: its own, or a copy kept in step with ItemsSource.</summary>
    public sealed partial class ItemCollection : PresentationFrameworkCollection<object>, INotifyCollectionChanged
    {
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        internal override void OnAdded(object item, int index)
        {
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, item, index));
        }

        internal override void OnRemoved(object item, int index)
        {
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
        }

        internal override void OnCleared(object[] old)
        {
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        void Raise(NotifyCollectionChangedEventArgs e)
        {
            var h = CollectionChanged;
            if (h != null) h(this, e);
        }
    }
}
