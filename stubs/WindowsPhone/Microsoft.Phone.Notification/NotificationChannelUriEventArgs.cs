// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Notification.NotificationChannelUriEventArgs.
using System;

namespace Microsoft.Phone.Notification
{
    public partial class NotificationChannelUriEventArgs : EventArgs
    {
        internal NotificationChannelUriEventArgs(Uri uri) { ChannelUri = uri; }
        public Uri ChannelUri { get; private set; }
    }
}
