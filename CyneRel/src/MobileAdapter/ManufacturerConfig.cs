/*
 * Decides per build which map address applies, whether the map and advertising flags are on, and
 * whether the first-run wizard shows, all from a manufacturer setting. PublishVersion starts from
 * DefaultConfig. It then uses the persisted ConfigData if one exists, or else reads the bundled
 * Config.xml resource and persists it, so the resource is read only until a copy has been stored.
 * Each flag compares the Manufacturer string exactly, case included.
 */
using System;
using System.Collections.Generic;
using CyneRel.Common;
using Utils;
using System.Xml.Serialization;
using System.IO;
using System.Windows;

namespace CyneRel.MobileAdapter
{
    public class ConfigData
    {
        public string WM
        {
            set;
            get;
        }

        public string Manufacturer
        {
            set;
            get;
        }

    }

    public class PublishVersion
    {
        private const string KEY_CONFIG = "ManufacturerConfig";
        /// <summary>
        /// Holds DefaultConfig itself until a persisted or file-read config replaces it.
        /// </summary>
        private ConfigData config;
        public PublishVersion()
        {
            config = DefaultConfig;
            if (!PersistData.IsExist(KEY_CONFIG))
            {
                // If the resource is absent, nothing is stored and the defaults stay, so the next
                // PublishVersion looks for the file again.
                ReadConfigFile();
            }
            else
            {
                config = PersistData.GetValueOrDefault(KEY_CONFIG, DefaultConfig);
            }
        }

        public string WMValue
        {
            get { return config.WM; }
        }


        /// <summary>
        /// Returns a template whose {0} is filled with the map center. The manufacturer-specific
        /// one also gets a language parameter: the Chinese value for the culture names zh-cn or
        /// zh-hk in any letter case, and the English one otherwise.
        /// </summary>
        public string MapUrl
        {
            get
            {
                if (config.Manufacturer == "NOKIA")
                {
                    string url = @"http://m.nokia.me/?app_id=YOUR_APP_ID&token=YOUR_TOKEN&c={0}&z=15&w=430&h=430&nord";
                    if (Languages.TalnenexLanguages.Culture.Name.Equals("zh-cn", StringComparison.OrdinalIgnoreCase)
                        || Languages.TalnenexLanguages.Culture.Name.Equals("zh-hk", StringComparison.OrdinalIgnoreCase))
                    {

                        url += "&ml=chi";
                    }
                    else
                    {

                        url += "&ml=eng";
                    }




                    return url;
                }


                return @"http://ditu.google.cn/staticmap?center={0}&zoom=13&size=430x430&markers={0},red&format=jpg";

            }
        }

        /// <summary>
        /// This flag and IsShowAD are true only for the same manufacturer value that selects the
        /// first map template.
        /// </summary>
        public bool IsShowNokiaMap
        {
            get
            {
                if (config.Manufacturer == "NOKIA")
                {
                    return true;
                }
                return false;
            }
        }
        
        public bool IsShowAD
        {
            get
            {
                if (config.Manufacturer == "NOKIA")
                {
                    return true;
                }
                return false;
            }
        }


        /// <summary>
       /// 是否显示功能向导。
       /// 当是公版，并且第一次启动时，才显示。
       /// </summary>
       /// <value><c>true</c> if this instance is show function wizard; otherwise, <c>false</c>.</value>
       public bool IsShowFunctionWizard
        {
            // True only when the sixth character of Constants.From is '9', the first-startup flag
            // is unset or true, and Manufacturer is "PUBLIC"; every other path returns false.
            get
            {
                bool isThirdPartVersion = (Constants.From[5] != '9');
                if (isThirdPartVersion == false)
                {
                    bool isFisrtTimeStartup = PersistData.GetValueOrDefault(
                        Constants.IsFirstTimeStartUp,
                        true);
                    if (isFisrtTimeStartup)
                    {
                        if (config.Manufacturer == "PUBLIC")
                        {
                            return isFisrtTimeStartup;
                        }
                    }
                }


                return false;
            }
        }
       

        /// <summary>
        /// The constructor assigns this instance itself, not a copy, so every PublishVersion still
        /// on defaults shares one object.
        /// </summary>
        public static ConfigData DefaultConfig = new ConfigData()
        {
            WM = "9985_0002",
            Manufacturer = "PUBLIC",
        };

        private void ReadConfigFile()
        {
            var configFileSource = Application.GetResourceStream(new Uri("Config.xml", UriKind.Relative));
            if (configFileSource != null)
            {
                Stream stream = configFileSource.Stream;

                XmlSerializer serializer = new XmlSerializer(typeof(ConfigData));

                ConfigData data = serializer.Deserialize(stream) as ConfigData;

                if (data != null)
                {
                    PersistData.AddOrUpdateValue(KEY_CONFIG,data);
                    config = data;
                }

            }
        }
    }
}
