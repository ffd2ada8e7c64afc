// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Info.DeviceStatus.
namespace Microsoft.Phone.Info
{
    public static partial class DeviceStatus
    {
        public static string DeviceManufacturer { get { return "StandIn"; } }
        public static string DeviceName { get { return "PhoneHost"; } }
        public static string DeviceFirmwareVersion { get { return "1.0"; } }
        public static string DeviceHardwareVersion { get { return "1.0"; } }
        public static long DeviceTotalMemory { get { return 512L * 1024 * 1024; } }
        public static long ApplicationCurrentMemoryUsage { get { return System.GC.GetTotalMemory(false); } }
        /// <summary>
        /// Current heap size here, not the peak a phone reports.
        /// </summary>
        public static long ApplicationPeakMemoryUsage { get { return System.GC.GetTotalMemory(false); } }
        public static long ApplicationMemoryUsageLimit { get { return 90L * 1024 * 1024; } }
    }
}
