// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Net.NetworkInformation.NetworkInterface: the stand-in is a phone on Wi-Fi (Ethernet would mean docked to a PC, where the picture library is locked).
namespace Microsoft.Phone.Net.NetworkInformation
{
    public partial class NetworkInterface
    {
        public static NetworkInterfaceType NetworkInterfaceType { get { return NetworkInterfaceType.Wireless80211; } }

        public static bool GetIsNetworkAvailable() { return true; }
    }
}
