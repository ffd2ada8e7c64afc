// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Notification.HttpNotificationEventArgs.
using System;

namespace Microsoft.Phone.Notification
{
    public partial class HttpNotificationEventArgs : EventArgs
    {
        internal HttpNotificationEventArgs(HttpNotification notification) { Notification = notification; }
        public HttpNotification Notification { get; private set; }
    }
}
