// Stands in for the phone toolkit (Windows Phone 7.1 toolkit): Microsoft.Phone.Controls.GroupViewClosingEventArgs.
using System;
using System.Windows.Controls;

namespace Microsoft.Phone.Controls
{
    public partial class GroupViewClosingEventArgs : EventArgs
    {
        internal GroupViewClosingEventArgs(ItemsControl itemsControl, object selectedGroup)
        {
            ItemsControl = itemsControl;
            SelectedGroup = selectedGroup;
        }

        public ItemsControl ItemsControl { get; private set; }
        public object SelectedGroup { get; private set; }
        public bool Cancel { get; set; }
    }
}
