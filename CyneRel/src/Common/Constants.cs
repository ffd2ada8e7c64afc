using System.Windows.Media;
using Languages;

namespace CyneRel.Common
{
    /// <summary>
    /// The client's fixed values: the keys and secrets handed to the engine at start, the channel
    /// codes, the settings keys and a few captions and addresses.
    /// </summary>
    public static class Constants
    {
        public static string GetAppKey() { return "YOUR_APP_KEY"; }

        public static string GetAppSecret() { return "YOUR_APP_SECRET"; }

        public static string GetAesKey() { return "YOUR_AES_KEY"; }

        public static string GetAesIV() { return "YOUR_AES_IV"; }

        public static string GetMD5Key() { return "YOUR_MD5_KEY"; }

        /// <summary>Modulus (base 10) of the public key the sign-in password is encrypted with.</summary>
        public static string GetRsaN()
        {
            return "119589982907062724013620290018598213769266763677025441117472488314109758593282203993533326972335243979087316764622287585911182820597882257528147993308118673293725298477066932275752779959507544322741353001431018115604787381934234331433862329951464004064118849921454158960405169251450927483975214465647303760799";
        }

        /// <summary>Public exponent (base 10) of the same key.</summary>
        public static string GetRsaE() { return "65537"; }

        public static string GetNokiaAppID() { return "YOUR_NOKIA_APP_ID"; }

        public static string GetNokiaAdSpaceId() { return "YOUR_NOKIA_AD_SPACE_ID"; }

        public static string GetNokiaAppSecert() { return "YOUR_NOKIA_APP_SECRET"; }

        public const string clientName = "YOUR_CLIENT_NAME";

        /// <summary>Channel number; the same as the public build's ManufacturerConfig WM.</summary>
        public const string WmValue = "9985_0002";

        /// <summary>Distribution code. A '9' at index 5 marks the public build (not a third-party one).</summary>
        public const string From = "1000095010";

        /// <summary>Settings keys (PersistData).</summary>
        public const string IsFirstTimeStartUp = "IsFirstTimeStartUp";
        public const string IsCurrentVersionFirstUse = "IsCurrentVersionFirstUse";
        public const string MaxLoginCount = "MaxLoginCount";
        public const string CurrentLoginCount = "CurrentLoginCount";

        /// <summary>Caption of a "more" button while its page loads.</summary>
        public static string Loading { get { return TalnenexLanguages.loading; } }

        /// <summary>Caption of a "more" button at rest.</summary>
        public static string LoadMore { get { return TalnenexLanguages.More; } }

        /// <summary>The gender codes that mean male.</summary>
        public static readonly string[] MaleString = { "m", "M" };

        /// <summary>Query fragment that follows act=mail&amp;, act=card&amp; or act=sms&amp; on a registration page.</summary>
        public const string RegValue = "reg=wp";
        public const string RegisterByEmailUrl = "http://m.example/reg/index.php?act=mail&" + RegValue;
        public const string RegisterByMessageUrl = "http://m.example/reg/index.php?act=sms&" + RegValue;
        public const string JALVABEXNetworkAgreementUrl = "http://m.example/account/agreement/";

        private static Brush transparentBG;

        /// <summary>Background of list item roots: transparent, yet hit by taps.</summary>
        public static Brush TransparentBG
        {
            get { return transparentBG ?? (transparentBG = new SolidColorBrush(Colors.Transparent)); }
        }
    }
}
