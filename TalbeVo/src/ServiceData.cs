/*
 * Holds process-wide client settings as static properties that other code assigns and nothing here
 * checks. AppKey, AppSecret, WMValue and From can be read anywhere. MD5Key, AesKey, AesIV, RsaN,
 * RsaE and ClientName can be set from any assembly but read only inside this one, through their
 * internal getters. Readers see whatever was last assigned, so the values need to be set before
 * the code that uses them runs.
 */
namespace TalbeVo
{
    public class ServiceData
    {
        private static string _appKey = "" ;
        public static string AppKey
        {
            get
            {
                return _appKey;
            }
            set
            {
                _appKey = value; 
            }
        }

        private static string _appSecret = "" ;
        public static string AppSecret
        {
            get
            {
                return _appSecret ;
            }
            set
            {
                _appSecret = value ;
            }
        }

        private static string _md5Key = "" ;
        public static string MD5Key
        {
            // A public set with an internal get: other assemblies can assign this value but cannot
            // read it back. The following five properties use the same arrangement.
            internal get
            {
                return _md5Key;
            }
            set
            {
                _md5Key = value;
            }
        }

        private static string _aesKey = "";
        public static string AesKey
        {
            internal get
            {
                return _aesKey;
            }
            set
            {
                _aesKey = value;
            }
        }

        private static string _aesIV = "";
        public static string AesIV
        {
            internal get
            {
                return _aesIV;
            }
            set
            {
                _aesIV = value;
            }
        }

        private static string _rsaN = "";
        public static string RsaN
        {
            internal get
            {
                return _rsaN;
            }
            set
            {
                _rsaN = value;
            }
        }

        private static string _rsaE = "";
        public static string RsaE
        {
            internal get
            {
                return _rsaE;
            }
            set
            {
                _rsaE = value;
            }
        }

        private static string _clientName = "" ;
        public static string ClientName
        {
            internal get
            {
                return _clientName;
            }
            set
            {
                _clientName = value;
            }
        }

        private static string _wmValue = "";
        /// <summary>
        /// 渠道号
        /// </summary>
        public static string WMValue
        {
            // Unlike the keys above, this getter is public, as is From's.
            get
            {
                return _wmValue;
            }
            set
            {
                _wmValue = value;
            }
        }

        private static string _from = "";
        /// <summary>
        /// 分发渠道号
        /// </summary>
        public static string From
        {
            get
            {
                return _from;
            }
            set
            {
                _from = value;
            }
        }
    }        
}
