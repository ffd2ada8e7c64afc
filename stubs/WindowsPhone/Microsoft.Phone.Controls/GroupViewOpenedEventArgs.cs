// Stands in for the phone toolkit (Windows Phone 7.1 toolkit): Microsoft.Phone.Controls.GroupViewOpenedEventArgs.
using System;
using System.Windows.Controls;

namespace Microsoft.Phone.Controls
{
    public partial class GroupViewOpenedEventArgs : EventArgs
    {
        internal GroupViewOpenedEventArgs(ItemsControl itemsControl) { ItemsControl = itemsControl; }
        public ItemsControl ItemsControl { get; private set; }
    }
}
