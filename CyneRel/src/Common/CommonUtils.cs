using System;
using System.Reflection;
using Languages;
using Microsoft.Phone.Info;
using Microsoft.Phone.Tasks;
using TalbeVo;
using Utils;

namespace CyneRel.Common
{
    public static class CommonUtils
    {
        /// <summary>The app's version, "major.minor.build.revision" of the CyneRel assembly.</summary>
        public static string AppVersion
        {
            get { return typeof(CommonUtils).Assembly.GetName().Version.ToString(); }
        }

        /// <summary>
        /// The ua value of every request: maker and model of the phone, OS and client version,
        /// joined by "__".
        /// </summary>
        public static string UAInfo
        {
            get
            {
                return string.Format("{0}-{1}__{2}__{3}__wp__{4}",
                    DeviceStatus.DeviceManufacturer, DeviceStatus.DeviceName, Constants.clientName,
                    AppVersion, Environment.OSVersion.Version);
            }
        }

        /// <summary>Phone, OS and client, for feedback posts and the log.</summary>
        public static string DeviceInfo
        {
            get
            {
                return string.Format("({0} {1}, OS {2}, {3} {4}, {5})",
                    DeviceStatus.DeviceManufacturer, DeviceStatus.DeviceName, Environment.OSVersion.Version,
                    TalnenexLanguages.AppTitle, AppVersion, TalnenexLanguages.Culture);
            }
        }

        /// <summary>Opens a mail to the developers with the end of the log as its body.</summary>
        public static void SendEmailLog()
        {
            EmailComposeTask task = new EmailComposeTask
            {
                To = DataMgr.Instance.LogEmail,
                Subject = TalnenexLanguages.EmailLogTopic + " " + DeviceInfo,
                Body = Logger.ReadLog(30000)
            };
            task.Show();
        }

        /// <summary>Start-up entry of the log: the skin in use and the device.</summary>
        public static void DealLogFiles(string themeSource)
        {
            Logger.Info(string.Format("Start {0}, skin {1}", DeviceInfo, themeSource));
        }
    }
}
