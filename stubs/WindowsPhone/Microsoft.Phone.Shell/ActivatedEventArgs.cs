// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Shell.ActivatedEventArgs.
using System;

namespace Microsoft.Phone.Shell
{
    public sealed partial class ActivatedEventArgs : EventArgs
    {
        public ActivatedEventArgs(bool isApplicationInstancePreserved) { IsApplicationInstancePreserved = isApplicationInstancePreserved; }
        public bool IsApplicationInstancePreserved { get; private set; }
    }
}
