using System;
using Microsoft.Phone.Info;

namespace CyneRel.Common
{
    public static class LowMemoryHelper
    {
        private static bool? isLowMemDevice;

        /// <summary>
        /// True on a 256 MB device, whose working-set limit is under 90 MB. A phone that does not
        /// report the limit is not a low-memory one.
        /// </summary>
        public static bool IsLowMemDevice
        {
            get
            {
                if (isLowMemDevice == null)
                {
                    object limit;
                    isLowMemDevice = DeviceExtendedProperties.TryGetValue("ApplicationWorkingSetLimit", out limit)
                        && Convert.ToInt64(limit) < 94371840L;
                }
                return isLowMemDevice.Value;
            }
        }
    }
}
