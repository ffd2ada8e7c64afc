// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Net.NetworkInformation.NetworkInterfaceInfo.
namespace Microsoft.Phone.Net.NetworkInformation
{
    public sealed partial class NetworkInterfaceInfo
    {
        internal NetworkInterfaceInfo(NetworkInterfaceType type) { InterfaceType = type; InterfaceName = type.ToString(); }

        public NetworkInterfaceType InterfaceType { get; private set; }
        public string InterfaceName { get; private set; }
    }
}
