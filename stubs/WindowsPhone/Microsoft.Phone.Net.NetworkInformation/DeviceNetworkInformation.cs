// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Net.NetworkInformation.DeviceNetworkInformation: Ethernet, available; nothing changes, so NetworkAvailabilityChanged is never raised.
using System;

namespace Microsoft.Phone.Net.NetworkInformation
{
    public static partial class DeviceNetworkInformation
    {
        public static bool IsNetworkAvailable { get { return true; } }
        public static bool IsWiFiEnabled { get { return false; } }
        public static bool IsCellularDataEnabled { get { return false; } }
        public static bool IsCellularDataRoamingEnabled { get { return false; } }
        public static string CellularMobileOperator { get { return ""; } }

        public static event EventHandler<NetworkNotificationEventArgs> NetworkAvailabilityChanged;
    }
}
