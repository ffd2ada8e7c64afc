// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Net.NetworkInformation.NetworkNotificationEventArgs.
using System;

namespace Microsoft.Phone.Net.NetworkInformation
{
    public partial class NetworkNotificationEventArgs : EventArgs
    {
        internal NetworkNotificationEventArgs(NetworkNotificationType type, NetworkInterfaceInfo info)
        {
            NotificationType = type;
            NetworkInterface = info;
        }

        public NetworkNotificationType NotificationType { get; private set; }
        public NetworkInterfaceInfo NetworkInterface { get; private set; }
    }
}
