// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Controls.ObscuredEventArgs.
using System;

namespace Microsoft.Phone.Controls
{
    public partial class ObscuredEventArgs : EventArgs
    {
        public ObscuredEventArgs(bool isLocked) { IsLocked = isLocked; }
        public bool IsLocked { get; private set; }
    }
}
