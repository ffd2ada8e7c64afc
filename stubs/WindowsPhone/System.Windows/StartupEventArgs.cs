// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.StartupEventArgs.
using System.Collections.Generic;

namespace System.Windows
{
    public sealed partial class StartupEventArgs : EventArgs
    {
        public StartupEventArgs() { InitParams = new Dictionary<string, string>(); }
        public IDictionary<string, string> InitParams { get; private set; }
    }
}
