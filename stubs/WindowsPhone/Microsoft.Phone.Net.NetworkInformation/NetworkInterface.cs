// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Net.NetworkInformation.NetworkInterface: the stand-in is on Wi-Fi (a host may set another type, e.g. Ethernet for a phone tethered to a PC).
namespace Microsoft.Phone.Net.NetworkInformation
{
    public partial class NetworkInterface
    {
        public static NetworkInterfaceType NetworkInterfaceType { get; set; } = NetworkInterfaceType.Wireless80211;

        public static bool GetIsNetworkAvailable() { return true; }
    }
}
