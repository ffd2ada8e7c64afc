// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Notification.NotificationChannelErrorEventArgs.
using System;

namespace Microsoft.Phone.Notification
{
    public partial class NotificationChannelErrorEventArgs : EventArgs
    {
        internal NotificationChannelErrorEventArgs(string message, int errorCode) { Message = message; ErrorCode = errorCode; }
        public string Message { get; private set; }
        public int ErrorCode { get; private set; }
    }
}
