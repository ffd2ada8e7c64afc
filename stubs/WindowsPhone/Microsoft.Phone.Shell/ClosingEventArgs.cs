// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Shell.ClosingEventArgs.
using System;

namespace Microsoft.Phone.Shell
{
    public sealed partial class ClosingEventArgs : EventArgs
    {
    }
}
