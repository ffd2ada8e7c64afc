using System;
using System.Collections.Generic;
using System.Globalization;

namespace Nokia.Maps.Services
{
    /// <summary>
    /// Settings shared by the map and its services. The credentials have no default: reading one
    /// before it is set throws KeyNotFoundException, which the services report as an
    /// authentication error. Every change raises ConfigurationChanged with the setting's name.
    /// </summary>
    public static class Configuration
    {
        private const string ApplicationIdKey = "ApplicationId";
        private const string AuthenticationTokenKey = "AuthenticationToken";
        private const string PrimaryLanguageKey = "PrimaryLanguage";
        private const string UseChinaServersKey = "UseChinaServers";

        /// <summary>
        /// MARC codes that differ from the ISO 639-2 terminology code .NET gives for a language.
        /// </summary>
        private static readonly Dictionary<string, string> MarcCodes = new Dictionary<string, string>
        {
            { "sq", "alb" }, { "hy", "arm" }, { "eu", "baq" }, { "my", "bur" }, { "zh", "chi" },
            { "cs", "cze" }, { "nl", "dut" }, { "fr", "fre" }, { "ka", "geo" }, { "de", "ger" },
            { "el", "gre" }, { "is", "ice" }, { "mk", "mac" }, { "mi", "mao" }, { "ms", "may" },
            { "fa", "per" }, { "ro", "rum" }, { "sk", "slo" }, { "bo", "tib" }, { "cy", "wel" }
        };

        private static readonly Dictionary<string, string> settings = new Dictionary<string, string>();

        public static event EventHandler<EventArgs<string>> ConfigurationChanged;

        public static string ApplicationId
        {
            get { return settings[ApplicationIdKey]; }
            set { Set(ApplicationIdKey, value); }
        }

        public static string AuthenticationToken
        {
            get { return settings[AuthenticationTokenKey]; }
            set { Set(AuthenticationTokenKey, value); }
        }

        /// <summary>
        /// Two-letter language code of the map texts and results; English until set.
        /// </summary>
        public static string PrimaryLanguage
        {
            get
            {
                string language;
                return settings.TryGetValue(PrimaryLanguageKey, out language) ? language : "en";
            }

            set
            {
                bool useChinaServers = UseChinaServers;
                Set(PrimaryLanguageKey, value);
                if (UseChinaServers != useChinaServers)
                {
                    Raise(UseChinaServersKey);
                }
            }
        }

        /// <summary>
        /// The MARC language code of PrimaryLanguage, for example "chi" for "zh" and "eng" for "en".
        /// </summary>
        public static string PrimaryLanguageMarcCode
        {
            get
            {
                string language = PrimaryLanguage;
                string code;
                if (MarcCodes.TryGetValue(language, out code))
                {
                    return code;
                }

                return new CultureInfo(language).ThreeLetterISOLanguageName;
            }
        }

        /// <summary>
        /// The Chinese server set serves the Chinese language; every other language uses the
        /// global one.
        /// </summary>
        public static bool UseChinaServers
        {
            get { return PrimaryLanguage == "zh"; }
        }

        private static void Set(string key, string value)
        {
            string old;
            if (settings.TryGetValue(key, out old) && old == value)
            {
                return;
            }

            settings[key] = value;
            Raise(key);
        }

        private static void Raise(string key)
        {
            var handler = ConfigurationChanged;
            if (handler != null)
            {
                handler(null, new EventArgs<string>(key));
            }
        }
    }
}
