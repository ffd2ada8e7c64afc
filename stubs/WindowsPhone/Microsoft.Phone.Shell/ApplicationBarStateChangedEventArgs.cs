// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Shell.ApplicationBarStateChangedEventArgs.
using System;

namespace Microsoft.Phone.Shell
{
    public partial class ApplicationBarStateChangedEventArgs : EventArgs
    {
        public ApplicationBarStateChangedEventArgs(bool isMenuVisible) { IsMenuVisible = isMenuVisible; }
        public bool IsMenuVisible { get; private set; }
    }
}
