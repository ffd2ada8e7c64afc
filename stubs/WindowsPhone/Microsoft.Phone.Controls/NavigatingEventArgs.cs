// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Controls.NavigatingEventArgs (WebBrowser.Navigating).
using System;
using System.ComponentModel;

namespace Microsoft.Phone.Controls
{
    public partial class NavigatingEventArgs : CancelEventArgs
    {
        public NavigatingEventArgs(Uri uri) { Uri = uri; }
        public Uri Uri { get; private set; }
    }
}
