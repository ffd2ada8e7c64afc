// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Shell.DeactivatedEventArgs.
using System;

namespace Microsoft.Phone.Shell
{
    public sealed partial class DeactivatedEventArgs : EventArgs
    {
        public DeactivatedEventArgs(DeactivationReason reason) { Reason = reason; }
        public DeactivationReason Reason { get; private set; }
    }
}
