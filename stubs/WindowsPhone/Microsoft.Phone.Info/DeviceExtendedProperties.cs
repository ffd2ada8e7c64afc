// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Info.DeviceExtendedProperties (DeviceUniqueId is 20 bytes, the same on every run of one machine).
using System;
using System.Security.Cryptography;
using System.Text;

namespace Microsoft.Phone.Info
{
    public static partial class DeviceExtendedProperties
    {
        public static object GetValue(string propertyName)
        {
            object value;
            if (!TryGetValue(propertyName, out value))
                throw new ArgumentOutOfRangeException("propertyName");
            return value;
        }

        public static bool TryGetValue(string propertyName, out object propertyValue)
        {
            switch (propertyName)
            {
                case "DeviceUniqueId":
                    // Derived from the machine name here, so equal names give equal IDs, unlike
                    // distinct phones.
                    propertyValue = SHA1.HashData(Encoding.UTF8.GetBytes("PhoneHost:" + Environment.MachineName));
                    return true;
                case "DeviceManufacturer": propertyValue = DeviceStatus.DeviceManufacturer; return true;
                case "DeviceName": propertyValue = DeviceStatus.DeviceName; return true;
                case "DeviceTotalMemory": propertyValue = DeviceStatus.DeviceTotalMemory; return true;
                case "ApplicationCurrentMemoryUsage": propertyValue = DeviceStatus.ApplicationCurrentMemoryUsage; return true;
                case "ApplicationPeakMemoryUsage": propertyValue = DeviceStatus.ApplicationPeakMemoryUsage; return true;
            }
            propertyValue = null;
            return false;
        }
    }
}
