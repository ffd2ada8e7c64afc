// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Controls.SelectionChangedEventArgs.
using System.Collections;

namespace System.Windows.Controls
{
    public partial class SelectionChangedEventArgs : RoutedEventArgs
    {
        public SelectionChangedEventArgs(IList removedItems, IList addedItems)
        {
            RemovedItems = removedItems ?? new object[0];
            AddedItems = addedItems ?? new object[0];
        }
        public IList AddedItems { get; private set; }
        public IList RemovedItems { get; private set; }
    }
}
