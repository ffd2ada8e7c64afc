/*
 * Reports the mobile operator, OS version and device model through CommonRequest.UploadInfo, but
 * only on a check where one of them is new. Start creates a timer that calls DetectInfoChanged
 * immediately and then every five minutes. The OS and model are read once and cached in static
 * fields. The operator is compared on every check.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Utils;
using System.Threading;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Info;
using System.Device.Location;
using NetDefine;

namespace CyneRel.Service
{
    public static class UploadInfoService
    {
        /// <summary>
        /// The static field holds the Timer so it stays reachable and keeps firing.
        /// </summary>
        private static Timer timer = null;
        private static string agent;
        private static string os;
        private static string mobileType;

        public static void Start()
        {
            timer = new Timer((obj) =>
                {
                    DetectInfoChanged();
                }, null, 0, 300 * 1000);
        }
        private static void DetectInfoChanged()
        {
            bool isInfoChanged = false;
            string currentAgent = DeviceNetworkInformation.CellularMobileOperator;
            // An empty operator name leaves agent empty, so this test passes on every tick and the
            // upload repeats each time.
            if (string.IsNullOrEmpty(agent) || !agent.Equals(currentAgent))
            {
                agent = currentAgent;
                isInfoChanged = true;
            }

            if (string.IsNullOrEmpty(os))
            {
                // Spaces become hyphens, so "Windows CE 7.10" is sent as "Windows-CE-7.10".
                os = Environment.OSVersion.ToString().Replace(" ", "-");
                isInfoChanged = true;
            }

            if (string.IsNullOrEmpty(mobileType))
            {
                mobileType = DeviceStatus.DeviceManufacturer + "-" + DeviceStatus.DeviceName;
                isInfoChanged = true;
            }
            if (isInfoChanged)
            {
                CommonRequest.UploadInfo(new UploadInfoArg()
                {
                    Agency = agent,
                    MobileType = mobileType,
                    Os = os
                });
            }
        }

    }
}
