// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Controls.PivotItemEventArgs.
using System;

namespace Microsoft.Phone.Controls
{
    public partial class PivotItemEventArgs : EventArgs
    {
        public PivotItemEventArgs() { }
        public PivotItemEventArgs(PivotItem item) { Item = item; }
        public PivotItem Item { get; private set; }
    }
}
