// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Notification.NotificationEventArgs.
using System;
using System.Collections.Generic;

namespace Microsoft.Phone.Notification
{
    public partial class NotificationEventArgs : EventArgs
    {
        internal NotificationEventArgs(IDictionary<string, string> collection) { Collection = collection; }
        public IDictionary<string, string> Collection { get; private set; }
    }
}
