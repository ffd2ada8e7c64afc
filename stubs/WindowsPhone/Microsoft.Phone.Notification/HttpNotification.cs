// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Notification.HttpNotification.
using System.IO;

namespace Microsoft.Phone.Notification
{
    public partial class HttpNotification
    {
        internal HttpNotification() { }
        public Stream Body { get; internal set; }
    }
}
