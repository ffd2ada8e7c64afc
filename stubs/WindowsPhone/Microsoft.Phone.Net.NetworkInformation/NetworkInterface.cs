// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Net.NetworkInformation.NetworkInterface: the stand-in is on Ethernet.
namespace Microsoft.Phone.Net.NetworkInformation
{
    public partial class NetworkInterface
    {
        public static NetworkInterfaceType NetworkInterfaceType { get { return NetworkInterfaceType.Ethernet; } }

        public static bool GetIsNetworkAvailable() { return true; }
    }
}
