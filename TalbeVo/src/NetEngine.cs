/*
 * Builds, sends and decodes the client's HTTP calls, each keyed by a NetDefine.ServiceType.
 * NetRequest or NetRequest<T> queues work on the thread pool. There ConfigureRequest turns a type
 * and its CmdBase argument into a Hammock RestRequest (path, method, signing parameters,
 * credentials, files), and GetRequestUrl picks the base address from the type's numeric band. When
 * the response arrives, AsyncCallback first retries over http if https failed, then asks
 * JudgeIfError for an ErrorRes, decodes a clean body with JsonToObject or XMLToObject, and hands
 * the result to otherCallBack (raw body) or insideCallBack (parsed object). Static caches (device
 * ids, language, network type, https failure counter, last s value) are shared by every instance.
 * The instance callback fields are read when each response lands, which is how UserActivate and
 * GeniusRequest chain or split requests.
 */
using Hammock;
using Hammock.Authentication;
using Hammock.Authentication.Basic;
using Hammock.Authentication.OAuth;
using Hammock.Web;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Info;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Threading;
using Utils;
using TalbeVo.Model.JObjectDefine;
using System.Xml.Linq;
using System.Xml;
using System.Xml.Serialization;
namespace TalbeVo
{
    public class NetEngine
    {
        /// <summary>
        /// Fixed session pair used for the square type band (50 to 57) only when ConfigureRequest
        /// has no current user id: the uid is hashed by GetSValue into the s parameter and the gsid
        /// is sent as the gsid parameter unchanged.
        /// </summary>
        const string gsidForTalnenexSquare = "YOUR_SQUARE_GSID";
        const string uidForTalnenexSquare = "YOUR_SQUARE_UID";
        /// <summary>
        /// Sent as app_id by the PUSH_REGISTER, PUSH_ISWORKING, PUSH_SWITCHUSER and PUSH_MODIFY
        /// branches of ConfigureRequest; the three proxy push types (PUSH_INSTALL, PUSH_CHANGE,
        /// PUSH_CHECK) send an appkey header instead.
        /// </summary>
        const string pushAppId = "YOUR_PUSH_APP_ID";
        /// <summary>
        /// Base addresses chosen by GetRequestUrl. The public base serves types up to
        /// lastPublicApiType, the push base serves the three proxy push types, and the v3 base
        /// serves ISMOBILEBINDED alone. The inner bases serve the 6 to 1043 band through
        /// GetInnerApiUrl, and the file-service base takes everything that matches none of these.
        /// </summary>
        const string publicApiUrl = "http://api.t.jalvabex.com.cn";// 公共api
        const string publicPushUrl = @"http://api.talnenex.com";
        const string innerV3ApiUrl = @"http://api.talnenex.cn/";
        /// <summary>
        /// Default value of ServerUrl and first entry of the fallback server list. GetInnerApiUrl
        /// compares ServerUrl against this exact string and, when https is not to be used, swaps
        /// only this value for its plain-http form with the same host and path; any other
        /// configured server is returned as stored.
        /// </summary>
        public const string innerApiUrl = @"https://api.talnenex.cn/2/";
        /// <summary>
        /// Second of the three built-in entries GetServerList offers when no saved list exists; it
        /// is only used if a caller stores it as ServerUrl.
        /// </summary>
        const string innerApiUrlTest = "http://203.0.113.10:8000/2/";
        const string weipanApiUrl = "http://file.api.talnenex.com";
        /// <summary>
        /// Key under which PersistData keeps the chosen server address; ServerUrl reads it lazily
        /// and its setter rewrites it.
        /// </summary>
        const string SERVER_URI = "server_uri";
        /// <summary>
        /// File name, joined to DataMgr's app data directory, of the JSON string list that
        /// GetServerList loads and SaveServerList writes.
        /// </summary>
        const string SERVER_LIST_URI = "server_list.json";

        // 服务类型的编号区间
        const int lastPublicApiType = 2;
        /// <summary>
        /// Numeric bands of ServiceType that drive routing and signing throughout the class. Types
        /// up to 2 go to the public base. Types from 6 up to 1043 go to the inner base and get the
        /// wm/from/ua path suffix. Types 19 to 24 skip the per-user s/gsid pair, types 50 to 57 are
        /// the square band, and types from 1044 go to the file-service base. Below 6 or from 1044
        /// upward, requests carry OAuth 1.0 signing unless ifOAuth2 is set. Renumbering the enum
        /// silently moves a type between bands.
        /// </summary>
        const int firstInnerApiType = 6;
        const int firstNoSessionType = 19;
        const int lastNoSessionType = 24;
        const int firstTalnenexSquareType = 50;
        const int lastTalnenexSquareType = 57;
        const int firstWeipanApiType = 1044;

        /// <summary>
        /// One-entry cache for GetSValue: the last non-empty input and its derived value. Both are
        /// static, so all instances and thread-pool requests share and overwrite them.
        /// </summary>
        private static string prevInputSParam;
        private static string prevSValue;

        /// <summary>
        /// Lazily built device description; see MobileType.
        /// </summary>
        private static string _mobileType;
        /// <summary>
        ///     上传信息的类型
        /// </summary>
        public static string MobileType
        {
            // Built on first read from DeviceStatus as manufacturer and device name joined by '-',
            // then cached for the process; DEAL_LOG sends it as mobile_type, while UPLOAD_INFO
            // takes its mobile_type from the argument instead.
            get
            {
                if (string.IsNullOrEmpty(_mobileType))
                    _mobileType = DeviceStatus.DeviceManufacturer + "-" + DeviceStatus.DeviceName;
                return _mobileType;
            }
        }

        /// <summary>
        /// Signature of insideCallBack. success is true only when JudgeIfError found no error and
        /// decoding did not throw. response is then the decoded object, which may be null, or
        /// otherwise an ErrorRes. ResState carries the caller's request and queue ids back.
        /// </summary>
        public delegate void NetCallback(NetDefine.ServiceType type, bool success, object response, ResState state);
        /// <summary>
        ///     当前是否启用OAuth2接口。
        /// </summary>
        public static bool ifOAuth2 { get; set; }

        /// <summary>
        /// When non-null, AsyncCallback hands it the raw body and stream plus an error code ("0" on
        /// success) and returns without decoding or calling insideCallBack; the non-generic path
        /// therefore gives it precedence. ConfigureRequest's parameter-error path notifies both
        /// callbacks.
        /// </summary>
        public OtherCallback otherCallBack;
        /// <summary>
        /// 内部回调
        /// </summary>
        public NetCallback insideCallBack;

        /// <summary>
        /// Backing value for UAValue; ConfigureRequest inserts it as is as the ua value in the
        /// query suffix of inner-band paths, so an unset value sends an empty ua.
        /// </summary>
        private static string _uaValue = "";
        /// <summary>
        ///     请求参数中携带的USer-Agent。model & DeviceName & OSVersion & ResoutionSource & CFNetwork/darwin & pixel
        /// </summary>
        public static String UAValue
        {
            get { return _uaValue; }
            set { _uaValue = value; }
        }

        /// <summary>
        /// Signature of otherCallBack; the response object bundles request id, queue id, error
        /// code, error detail, body text and body stream.
        /// </summary>
        public delegate void OtherCallback(NetDefine.ServiceType type, otherCallbackResponse response);
#region unsumary

        /// <summary>
        /// Returns the server choices offered to the user: the saved JSON list when it has entries,
        /// otherwise a fresh list of three built-in entries with the https default first.
        /// </summary>
        public List<string> GetServerList()
        {
            // Path is the app data directory with SERVER_LIST_URI appended directly, so
            // GetAppDataDir must already end with a separator.
            var list = WeiboTool.LoadJson<List<string>>(DataMgr.Instance.GetAppDataDir() + SERVER_LIST_URI);
            // A null or empty result both fall back to the defaults, so an empty list saved by
            // SaveServerList is never returned as empty.
            if (list == null || list.Count == 0)
            {
                list = new List<string>();
                list.Add(innerApiUrl);
                list.Add(innerApiUrlTest);
                list.Add("http://203.0.113.11");
            }
            return list;
        }
        /// <summary>
        /// Persists the list for GetServerList; it does not change ServerUrl or any request in
        /// flight.
        /// </summary>
        public void SaveServerList(List<string> list)
        {
            WeiboTool.SaveJson(list, DataMgr.Instance.GetAppDataDir() + SERVER_LIST_URI);
        }
        /// <summary>
        /// 客户端使用的服务器地址
        /// </summary>
        public string ServerUrl
        {
            // Read on the request path through GetInnerApiUrl, so a change takes effect for the
            // next request configured after it.
            get
            {
                // An empty cached value re-reads PersistData, falling back to innerApiUrl when
                // nothing is stored.
                if (string.IsNullOrEmpty(_serverUrl))
                {
                    _serverUrl = PersistData.GetValueOrDefault<string>(SERVER_URI, innerApiUrl);
                }
                return _serverUrl;
            }
            set
            {
                // Updates the in-memory value and PersistData together so the choice survives a
                // restart.
                this._serverUrl = value;
                PersistData.AddOrUpdateValue(SERVER_URI, value);
            }
        }
        //是否是HTTPS可以正常工作，若是http协议可以正常工作就可以返回false了。服务器永远都支持Https的，这样就决定于运营商的是否篡改了/拒绝Https请求了。
        private static int tryCount = 0;
        /// <summary>
        /// Cache behind ServerUrl; null until the first read or write.
        /// </summary>
        private string _serverUrl;
        /// <summary>
        /// Static switch shared by all instances that tells GetInnerApiUrl whether https may still
        /// be tried. Writing true resets the failure counter and re-reads the network interface
        /// type; writing false counts one more failure.
        /// </summary>
        public static bool IsHttpsWork 
        {
            get 
            {
                // Reads false only while the counter holds 2, that is after two failures recorded
                // since the last true was written; RequestHttpWhenHttpsFailed is the writer of
                // false in this class.
                if (tryCount == 2)
                    return false;
                return true;
            }
            set 
            {
                if (value)
                {
                    // A success clears the count, and the current network type is cached so
                    // GetInnerApiUrl judges https on the network where it worked.
                    tryCount = 0;
                    NetworkType = NetworkInterface.NetworkInterfaceType;
                }
                else
                    tryCount++;
            }
        }
        /// <summary>
        /// Per-instance flag set by RequestHttpWhenHttpsFailed after an https 404 with an empty
        /// body; nothing in this class clears it, so from then on GetInnerApiUrl on this instance
        /// stays on http.
        /// </summary>
        private bool isHttpsHasFailed;
        /// <summary>
        /// Chooses the base for the inner band. ServerUrl is returned as stored only when this
        /// instance has not seen https fail, the cached network type is Wi-Fi, Ethernet or None,
        /// and IsHttpsWork still reads true. In every other case the https default is swapped for
        /// its plain-http counterpart, while custom server addresses are returned unchanged.
        /// </summary>
        private string GetInnerApiUrl()
        {
            if (!isHttpsHasFailed)
            {
                // NetworkType is the cached value, not a live reading, so a switch from mobile
                // data to Wi-Fi is only seen after IsHttpsWork is set true or NetworkType is
                // assigned.
                if (NetworkType == NetworkInterfaceType.Wireless80211
                || NetworkType == NetworkInterfaceType.None
                || NetworkType == NetworkInterfaceType.Ethernet)
                {
                    if (IsHttpsWork)
                    {
                        return ServerUrl;
                    }
                }
            }
            // Only the exact default string is rewritten; a stored test or custom address goes out
            // with whatever scheme it already has.
            if (ServerUrl == NetEngine.innerApiUrl)
            {
                return "http://api.talnenex.cn/2/";
            }
            return ServerUrl;
        }
        /// <summary>
        /// Cache for DeviceMd5UniqueId; filled once per process.
        /// </summary>
        private static string _deviceMd5UniqueId;

        /// <summary>
        /// Md5 of UniqueId
        /// </summary>
        public static string DeviceMd5UniqueId
        {
            // Reads the platform DeviceUniqueId byte array through DeviceExtendedProperties,
            // hashes it with MD5.GetMd5String and caches the text. Requests send it as gdid, imei
            // and device_serial, and IValue is derived from it.
            get
            {
                if (string.IsNullOrEmpty(_deviceMd5UniqueId))
                {
                    var uniqueId = DeviceExtendedProperties.GetValue("DeviceUniqueId") as byte[];
                    _deviceMd5UniqueId = MD5.GetMd5String(uniqueId);
                }
                return _deviceMd5UniqueId;
            }
        }
        /// <summary>
        /// Accepted values for CurrentLanguage, matched ignoring case; the hyphen form is what
        /// callers pass in.
        /// </summary>
        static string[] availableLang = new string[] { "zh-CN", "zh-HK", "en-US" };
        /// <summary>
        /// Starts in underscore form, which the '-' to '_' replacement in ConfigureRequest leaves
        /// unchanged, so the default is sent as is.
        /// </summary>
        private static string _currentLanguage = "en_US";
        /// <summary>
        ///     lang语言；zh-CN,zh-HK, en-US
        /// </summary>

        public static string CurrentLanguage
        {
            // ConfigureRequest reads this for the lang parameter of every request except
            // ACCOUNT_ACTIVATE.
            get
            {
                return _currentLanguage;
            }
            set
            {
                // Null, empty and unlisted values are ignored and the previous language stays. A
                // match is stored as the caller spelled it: setting "EN-us" stores "EN-us", which
                // is later sent as "EN_us".
                if (!string.IsNullOrEmpty(value))
                {
                    if (!string.IsNullOrEmpty(availableLang.FirstOrDefault(p => p.Equals(value, StringComparison.InvariantCultureIgnoreCase))))
                        _currentLanguage = value;
                }
            }
        }

        /// <summary>
        /// Cache for IValue; filled once per process.
        /// </summary>
        private static string _iValue;
        /// <summary>
        /// Derives the seven-character value sent as the i parameter of every request: the last six
        /// characters of DeviceMd5UniqueId plus one check character.
        /// </summary>
        public static string IValue
        {
            get
            {
                if (string.IsNullOrEmpty(_iValue))
                {
                    string deviceId = DeviceMd5UniqueId;
                    // Needs at least six characters from the hash text; for a hash ending
                    // "a1b2c3", last6 is "a1b2c3".
                    string last6 = deviceId.Substring(deviceId.Length - 6, 6);
                    // Appends the first four characters of last6 to itself, giving "a1b2c3a1b2" in
                    // the running example.
                    string salted = last6 + last6.Substring(0, 4);
                    string hash = MD5.GetMd5String(salted);
                    // Takes the last character of the MD5 text of that salted string; if it were
                    // 'f', the cached value would be "a1b2c3f".
                    string checkChar = hash.Substring(hash.Length - 1, 1);
                    _iValue = last6 + checkChar;
                }
                return _iValue;
            }
        }

        /// <summary>
        /// Nullable so the first read can tell "never captured" apart from a real interface type.
        /// </summary>
        static Nullable<NetworkInterfaceType> networkType;
        /// <summary>
        /// 当前设备网络类型
        /// </summary>
        public static NetworkInterfaceType NetworkType
        {
            // Captures the interface type once and then keeps returning that snapshot; only the
            // setter or a successful IsHttpsWork write refreshes it.
            get
            {
                if (!networkType.HasValue)
                {
                    networkType=NetworkInterface.NetworkInterfaceType;
                }
                return networkType.Value;
            }
            set
            {
                networkType=value;
            }
        }

        /// <summary>
        /// Stops only the client held in ctlNetStop, which is the one created by the most recent
        /// NetRequest on this instance; earlier requests still running are not affected.
        /// </summary>
        public void NetStopRequest()
        {
            Logger.Info("Stop NetRequest.");
            if (ctlNetStop != null)
            {
                ctlNetStop.StopRequest();
            }
        }

        /// <summary>
        /// Overwritten by each NetRequest and NetRequest&lt;T&gt; with its new RestClient, solely
        /// so NetStopRequest has something to stop.
        /// </summary>
        private RestClient ctlNetStop;

        /// <summary>
        /// Small factory for the ErrorRes objects JudgeIfError, AsyncCallback and reportError pass
        /// to the callbacks; the message defaults to empty.
        /// </summary>
        private static NetDefine.ErrorRes GetErrorRes(string errCode, string errMsg = "")
        {
            return new NetDefine.ErrorRes { ErrCode = errCode, ErrInfo = errMsg };
        }

        /// <summary>
        /// Returns null, meaning "no error", when the text lacks the substring errno anywhere;
        /// otherwise parses the whole body as a JSON ErrorRes and lets a parse failure propagate to
        /// the caller's catch.
        /// </summary>
        private static NetDefine.ErrorRes DeserializeErrorRes(string content)
        {
            int index = content.IndexOf("errno");
            if (index >= 0)
                return JsonConvert.DeserializeObject<NetDefine.ErrorRes>(content);
            return null;
        }


        /// <summary>
        /// Classifies a finished response and returns null for a usable body or an ErrorRes
        /// otherwise. Transport-level cases are tested first in a fixed order: empty 404, timeout,
        /// unknown exception, then inner exception or non-OK status. Only a 200 with no exception
        /// reaches the body inspection at the end. Codes used here: 005 network problem, 007
        /// timeout, 009 cancelled request. Anything thrown inside becomes 005 with an empty
        /// message.
        /// </summary>
        private NetDefine.ErrorRes JudgeIfError(NetDefine.ServiceType type, RestResponse response, StateInfo state)
        {
            NetDefine.ErrorRes ret = null;
            try
            {
                HttpStatusCode code = response.StatusCode;

                // An empty 404 is treated as a network failure; over https AsyncCallback has
                // already resent the request before this runs.
                if (code == HttpStatusCode.NotFound && string.IsNullOrEmpty(response.Content))
                {
                    ret = GetErrorRes("005", "网络异常");
                }
                else if (response.TimedOut)
                {
                    // Logs the service type and the live interface type to help tell slow networks
                    // from server problems.
                    ret = GetErrorRes("007", "连接超时");
                    Logger.Info(() => { return string.Format("连接超时-ServerType:" + type + "NetType:" + Microsoft.Phone.Net.NetworkInformation.NetworkInterface.NetworkInterfaceType); });
                }
                else if (response.UnKnowException != null)
                {
                    var exception = response.UnKnowException as WebException;
                    // A cancelled WebException, as produced by NetStopRequest, gets code 009 and
                    // returns at once so it is not logged as a network error.
                    if (exception != null && WebExceptionStatus.RequestCanceled == exception.Status)
                    {
                        ret = GetErrorRes("009");
                        return ret;
                    }
                    ret = GetErrorRes("005", "网络异常");
                    Logger.Info("网络异常-ServerType:" + type);
                }
                else if (response.InnerException != null || HttpStatusCode.OK != code)//服务器返回错误码
                {
                    // Only a WebException is classified by its status; any other inner exception,
                    // or a plain non-OK status, falls through to reading the server's error body.
                    var exception = response.InnerException as WebException;
                    if (exception != null)
                    {
                        if (WebExceptionStatus.RequestCanceled == exception.Status) ret = GetErrorRes("009");
                        else ret = GetErrorRes("005", "网络异常");
                    }
                    else
                    {
                        NetDefine.ErrorRes res = null;
                        try
                        {
                            // A body containing errno becomes the server's own ErrorRes. A body
                            // without it makes DeserializeErrorRes return null, which this branch
                            // passes on as its result.
                            res = DeserializeErrorRes(response.Content);
                            ret = res;
                        }
                        catch
                        {
                            // Reached when the body mentions errno but is not valid JSON; the code
                            // is then worked out from the status and the body text.
                            Logger.Info(string.Format("web exception but Not xml,type:{0},statuscode:{1},content:{2}",
                                type, response.StatusCode, response.Content));
                            // Default when the body is empty; the message below then says the
                            // device may be offline.
                            string errorcode = "005";
                            if (!string.IsNullOrEmpty(response.Content))
                            {
                                // 503 and 404 bodies map to their own codes 0503 and 0404 without
                                // looking at the text.
                                if (HttpStatusCode.ServiceUnavailable == response.StatusCode)
                                {
                                    errorcode = "0503";
                                }
                                else if (HttpStatusCode.NotFound == response.StatusCode)
                                {
                                    errorcode = "0404";
                                }
                                else
                                {
                                    // Other bodies are treated as URL-encoded form text: after
                                    // decoding, the value of the error key is taken and cut at the
                                    // first colon, so "error=E1:detail&x=y" yields the code "E1".
                                    // A body without an error key yields an empty code.
                                    string responseStr = HttpUtility.UrlDecode(response.Content);
                                    errorcode = GetQueryParameter(responseStr, "error");
                                    int colonIdx = errorcode.IndexOf(":");
                                    if (-1 != colonIdx)
                                    {
                                        errorcode = errorcode.Substring(0, colonIdx);
                                    }
                                }

                            }
                            // The raw body, when present, becomes the message so callers can show
                            // or log the server text.
                            string errmsg = string.IsNullOrEmpty(response.Content) ? "InnerException,may be no internet." : response.Content;
                            ret = GetErrorRes(errorcode, errmsg);
                            Logger.Fatal(response.Content);
                        }
                    }

                }
                else
                {
                    // HTTP 200 with no exception: the body itself may still be an error page or an
                    // error object.
                    try
                    {
                        // A 200 that carries an HTML page (both an opening and closing html tag)
                        // is reported as a network error with an empty message.
                        if (-1 != response.Content.IndexOf("<html") && -1 != response.Content.IndexOf("</html>"))
                        {
                            ret = GetErrorRes("005", "");
                        }
                        else
                        {
                            // The quoted "errno" key marks an error object in a 200 body; without
                            // it the result stays null and the body is decoded as data.
                            int inx = response.Content.IndexOf("\"errno\"");
                            if (-1 != inx)
                            {
                                // 按XML方式请求、服务器却返回JSON错误时，也按JSON解析
                                if (state.dataType == NetDefine.DataType.XML && response.Content.TrimStart().StartsWith("<"))
                                {
                                    // Applies only when XML was requested and the body starts with
                                    // '<'; the error is deserialized from ContentStream only when
                                    // an error_code element exists, otherwise the result stays
                                    // null.
                                    var xml = XElement.Parse(response.Content);
                                    if (xml.Element("error_code") != null)
                                    {
                                        NetDefine.ErrorRes res = null;
                                        XmlSerializer xmlSer = new XmlSerializer(typeof(NetDefine.ErrorRes));
                                        res = (NetDefine.ErrorRes)xmlSer.Deserialize(response.ContentStream);

                                        ret = res;
                                    }
                                }
                                else
                                {
                                    //json格式
                                    ret = DeserializeErrorRes(response.Content);
                                }
                            }
                        }
                    }
                    catch
                    {
                        // A parse failure in the body checks makes the whole response a 005 error
                        // carrying the raw body as its message.
                        Logger.Warn("exception in param");
                        string errmsg = string.IsNullOrEmpty(response.Content) ? "InnerException,and invaild xml callback." : response.Content;
                        ret = GetErrorRes("005", errmsg);
                    }

                }
            }
            catch (Exception e)
            {
                // Last-resort guard: any exception inside this method becomes a 005 error with an
                // empty message.
                Logger.Warn(e.Message);
                ret = GetErrorRes("005", "");
            }
            return ret;
        }


        /// <summary>
        /// Returns true, and marks https as failed both globally (IsHttpsWork = false) and for this
        /// instance, when an https request came back as a 404 with an empty body. Any other status,
        /// a non-empty body or an http URL returns false and changes nothing.
        /// </summary>
        bool RequestHttpWhenHttpsFailed(string url, string responseContent, HttpStatusCode statusCode)
        {
            if (!string.IsNullOrEmpty(url))
            {
                if (url.StartsWith("https") && string.IsNullOrEmpty(responseContent))
                {
                    Logger.Warn("https failed");
                    // Only a 404 triggers the switch; other empty https failures are classified
                    // later by JudgeIfError.
                    if ((int)statusCode == 404)
                    {
                        IsHttpsWork = false;
                        isHttpsHasFailed = true;
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Completion handler for NetRequest. It may first resend over http. It returns early when
        /// nobody listens. When otherCallBack is set it receives the raw response and nothing is
        /// decoded. Otherwise an error-free body is decoded, the response is disposed, and
        /// insideCallBack gets the result with the caller's request and queue ids.
        /// </summary>
        void AsyncCallback(RestRequest request, RestResponse response, object userState, NetDefine.ServiceType type,
            string requestID, StateInfo state, string queueID)
        {
            // Must run before JudgeIfError so an https 404 is retried rather than reported as an
            // error.
            if (RequestHttpWhenHttpsFailed(response.RequestUri.ToString(), response.Content, response.StatusCode))
            {
                // Resends with the same argument and data type; because isHttpsHasFailed is now
                // set, GetInnerApiUrl returns the http address. The original callbacks stay in
                // place, so only the retry reaches them.
                NetRequest(type, state.requestParam, state.dataType);//重新发送http请求
                return;
            }

            // With no listener the response is neither decoded nor disposed.
            if (insideCallBack == null && otherCallBack == null) return;

            bool fsuccess = false;

            // JudgeIfError runs even when only otherCallBack will be used, so that callback also
            // gets the server error code and info.
            NetDefine.ErrorRes es = JudgeIfError(type, response, state);
            object crs = es;
            if (otherCallBack != null)
            {
                // "0" marks success for otherCallBack; on error ErrCode and ErrInfo of the
                // ErrorRes are passed through.
                string errorStr = "0"; string specificCodeStr = "";
                if (es != null)
                {
                    errorStr = es.ErrCode;
                    specificCodeStr = es.ErrInfo;
                }
                // The content stream is handed over undisposed, so reading or closing it is up to
                // otherCallBack.
                otherCallBack(type, new otherCallbackResponse
                {
                    _requestID = requestID,
                    _queueID = queueID,
                    _errCode = errorStr,
                    _specificCode = specificCodeStr,
                    _content = response.Content,
                    _stream = response.ContentStream
                });
                // Returning here means insideCallBack is never called while otherCallBack is set,
                // and the response is left for otherCallBack to use.
                return;
            }

            // A null error means a usable body; success is assumed until decoding throws.
            if (crs == null)
            {
                fsuccess = true;
                try
                {
                    // 按XML方式请求、服务器却返回JSON时，也按JSON解析，以免丢掉返回数据
                    if (state.dataType == NetDefine.DataType.JSON || !response.Content.TrimStart().StartsWith("<"))
                    {
                        // A body not starting with '<' is decoded as JSON even when XML was
                        // requested, so JSON replies are not lost.
                        crs = JsonToObject(type, response, state);
                    }
                    else
                    {
                        bool ifHasMore;
                        // The has-more flag is not used here.
                        crs = XMLToObject(type, response, state,out ifHasMore);
                    }
                }
                catch (Exception ex)
                {
                    // A decoding exception turns the call into a failure with code 008, using the
                    // exception message or a fixed fallback text.
                    fsuccess = false;
                    string errmsg = string.IsNullOrEmpty(ex.Message) ? "处理返回数据时异常" : ex.Message;
                    crs = GetErrorRes("008", errmsg);
                    Logger.Warn("处理服务器正确的数据时出错!");
                }
            }
            try
            {
                // Disposed before the callback; the decoded object no longer depends on the
                // response.
                response.Dispose();
                if (insideCallBack != null)
                {
                    // Echoes the caller's ids so callers sharing one callback can match results to
                    // their requests.
                    ResState rs = new ResState { requestID = requestID, queueID = queueID };
                    insideCallBack(type, fsuccess, crs, rs);
                }
            }
            catch (Exception e)
            {
                Logger.Fatal("ResponseCallBack err:" + e.Message + "-ServerType" + type);
                Logger.Fatal(e.StackTrace);
            }
        }

        /// <summary>
        /// Counterpart of AsyncCallback for NetRequest&lt;T&gt;: the same https retry and error
        /// check, then the body text is deserialized straight into T. otherCallBack is never
        /// consulted on this path.
        /// </summary>
        void AsyncCallback<T>(RestRequest request, RestResponse response, object userState, NetDefine.ServiceType type,
            string requestID, StateInfo state, string queueID)
        {
            if (RequestHttpWhenHttpsFailed(response.RequestUri.ToString(), response.Content, response.StatusCode))
            {
                // Retries through the generic NetRequest<T> so the retried response is also
                // decoded as T.
                NetRequest<T>(type, state.requestParam, state.dataType);//重新发送http请求
                return;
            }

            // Only insideCallBack matters here; with it unset the response is left undisposed and
            // ignored.
            if (insideCallBack == null) return;

            bool fsuccess = false;

            object crs = JudgeIfError(type, response, state);

            if (crs == null)
            {
                fsuccess = true;
                try
                {
                    // Unlike JsonToObject, no per-type shaping is done; T must match the whole
                    // JSON body, and "[]" or "{}" are deserialized rather than turned into null.
                    crs = JsonConvert.DeserializeObject<T>(response.Content);
                }
                catch (Exception ex)
                {
                    fsuccess = false;
                    string errmsg = string.IsNullOrEmpty(ex.Message) ? "处理返回数据时异常" : ex.Message;
                    crs = GetErrorRes("008", errmsg);
                    Logger.Warn("处理服务器正确的数据时出错!");
                }
            }

            try
            {
                response.Dispose();
                if (insideCallBack != null)
                {
                    ResState rs = new ResState { requestID = requestID, queueID = queueID };
                    insideCallBack(type, fsuccess, crs, rs);
                }
            }
            catch (Exception e)
            {
                Logger.Fatal("ResponseCallBack err:" + e.Message + "-ServerType" + type);
                Logger.Fatal(e.StackTrace);
            }
        }


        /// <summary>
        /// Turns a JSON body into the object type expected for each ServiceType. Many types share a
        /// branch through goto case chains, whose last case decides the result type. Several
        /// branches unwrap a wrapper object first ("statuses", "users", "list", or the first
        /// property's value). Any exception is logged and rethrown so AsyncCallback can report it
        /// as code 008.
        /// </summary>
        public object JsonToObject(NetDefine.ServiceType type, RestResponse response, StateInfo state)
        {
            object res = null;
            // Disposing the reader also closes ContentStream, so the stream cannot be read again
            // after this method.
            using (StreamReader sr = new StreamReader(response.ContentStream))
            {
                string jsonStr = sr.ReadToEnd();
                try
                {
                    // 若返回为空数组值，则返回null之后，上层callback处理null值。
                    if (jsonStr.Equals("[]") || jsonStr.Equals("{}"))
                    {
                        // A literal empty array or object gives null with success still true, so
                        // insideCallBack handlers must accept a null response.
                        res = null;
                    }
                    else
                    {
                        switch (type)
                        {
                            // ISMOBILEBINDED and SHARE_POSITION leave the result null even when
                            // the body has data; the caller only learns whether the call
                            // succeeded.
                            case NetDefine.ServiceType.ISMOBILEBINDED:
                                break;
                            case NetDefine.ServiceType.SHARE_POSITION:
                                break;
                            case NetDefine.ServiceType.ISTRENDSFOLLOWED:
                                res = JsonConvert.DeserializeObject<IsTrendsFollowed>(jsonStr);
                                break;
                            case NetDefine.ServiceType.PUSH_SWITCHUSER:
                                res = JsonConvert.DeserializeObject<PushSwitchResponse>(jsonStr);
                                break;
                            case NetDefine.ServiceType.PUSH_REGISTER:
                                res = JsonConvert.DeserializeObject<PushDefine>(jsonStr);
                                break;
                            case NetDefine.ServiceType.GET_CONTACTS:
                                var contacts = JsonConvert.DeserializeObject<ContactRes>(jsonStr);
                                // Each contact carries its user as a JSON string in UserStr, which
                                // is parsed a second time into a JUser; entries with an empty
                                // UserStr keep no User.
                                if (contacts.Contacts.Count > 0)
                                {
                                    contacts.Contacts.ForEach((p) => {
                                        if (!string.IsNullOrEmpty(p.UserStr))
                                        {
                                            JObject jo = JsonConvert.DeserializeObject<JObject>(p.UserStr);
                                            p.User = JsonConvert.DeserializeObject<JUser>(p.UserStr);
                                            // The id is copied from the raw token as text,
                                            // overriding whatever the typed deserialization
                                            // produced for Id.
                                            p.User.Id = jo["id"].ToString();
                                        }
                                    });
                                }
                                res = contacts;
                                break;
                            case NetDefine.ServiceType.GET_REMARKBATCH:
                                // Takes the body's first property as text, strips quotes and
                                // splits on ':'. For {"123":"pal"} this gives "123: pal", then
                                // ["123", " pal"], so Uid is "123" and the trimmed Remark is
                                // "pal". A remark containing ':' gives more than two pieces and
                                // leaves both fields unset.
                                var rs = JsonConvert.DeserializeObject<JObject>(jsonStr).First.ToString().Replace("\"", "").Split(':');
                                var remark = new UserRemark();
                                if (rs.Length == 2)
                                {
                                    remark.Uid = rs[0];
                                    remark.Remark = rs[1].Trim();
                                }
                                res = remark;
                                break;
                            case NetDefine.ServiceType.GET_NOTIFICATIONS:
                                res = JsonConvert.DeserializeObject<NoticeList>(jsonStr);
                                break;
                            case NetDefine.ServiceType.GET_NOTIFICATIONS_APPLIST:
                                // goto case lets these types share the next branch's decoding;
                                // each chain ends at the case that actually deserializes.
                                goto case NetDefine.ServiceType.GET_NOTIFICATIONS_BYAPP;
                            case NetDefine.ServiceType.GET_NOTIFICATIONS_BYAPP:
                                res = JsonConvert.DeserializeObject<AppNoticeList>(jsonStr);
                                break;
                            case NetDefine.ServiceType.REPOST_TIMELINE:
                                goto case NetDefine.ServiceType.REPOST_ORG_TIMELINE;
                            case NetDefine.ServiceType.REPOST_ORG_TIMELINE:
                                res = JsonConvert.DeserializeObject<JRepostStatusList>(jsonStr);
                                break;
                            case NetDefine.ServiceType.GET_VERSION:
                                res = JsonConvert.DeserializeObject<JVersionRes>(jsonStr);
                                break;
                            case NetDefine.ServiceType.GEOTOADDRESS:
                                res = JsonConvert.DeserializeObject<GEOAddressList>(jsonStr);
                                break;
                            case NetDefine.ServiceType.GET_CAPTCHA:
                                res = JsonConvert.DeserializeObject<JCaptcha>(jsonStr);
                                break;
                            case NetDefine.ServiceType.GET_ALL_FRIENDSOFGROUP:
                                goto case NetDefine.ServiceType.GET_FRIENDSOFGROUP;
                            case NetDefine.ServiceType.GET_FRIENDSOFGROUP:
                                res = JsonConvert.DeserializeObject<JUserList>(jsonStr);
                                break;
                            case NetDefine.ServiceType.REMOVE_USER_GROUP:
                                res = JsonConvert.DeserializeObject<JGroup>(jsonStr);
                                break;
                            case NetDefine.ServiceType.GET_HOT_CATEGORY:
                                // The body is an object whose every property value is one
                                // category; each property's value (its First) is deserialized in
                                // property order into the returned array.
                                JObject categoryjo = JObject.Parse(jsonStr);
                                int count = categoryjo.Children().Count();
                                List<JToken> categoryJTokens = categoryjo.Children().ToList();

                                Category[] cs = new Category[count];
                                for (int i = 0; i < count; i++)
                                {
                                    cs[i] = JsonConvert.DeserializeObject<Category>(categoryJTokens[i].First.ToString());
                                }
                                res = cs;
                                break;
                            case NetDefine.ServiceType.FAMOUS_POPULACE_LIST:
                                {
                                    var objPersion = JsonConvert.DeserializeObject<JObject>(jsonStr);
                                    // Only the "list" array of the wrapper is returned; other
                                    // wrapper fields are dropped.
                                    res = JsonConvert.DeserializeObject<HotUser[]>(objPersion["list"].ToString());
                                }
                                break;
                            case NetDefine.ServiceType.GET_SEARCH_ICON:
                                res = JsonConvert.DeserializeObject<AppIcons>(jsonStr);
                                break;
                            case NetDefine.ServiceType.GET_GROUPANDFRIENDS:
                                res = JsonConvert.DeserializeObject<GroupAndFriends>(jsonStr);
                                break;
                            case NetDefine.ServiceType.GETPOIBYGEO:
                                res = JsonConvert.DeserializeObject<POILists>(jsonStr);
                                break;
                            case NetDefine.ServiceType.FRIENDSHIP_SHOWBATCH:
                                res = JsonConvert.DeserializeObject<JFriendShip[]>(jsonStr);
                                break;
                            case NetDefine.ServiceType.FOLLOW_TREND:
                                {
                                    res = JsonConvert.DeserializeObject<TopicId>(jsonStr);
                                }
                                break;
                            case NetDefine.ServiceType.GET_TRENDS:
                                res = JsonConvert.DeserializeObject<GetTrend[]>(jsonStr);
                                break;
                            case NetDefine.ServiceType.HOURLYHOT_TRENDS_OPEN:
                                goto case NetDefine.ServiceType.WEEKLYHOT_TRENDS_OPEN;
                            case NetDefine.ServiceType.DAILYHOT_TRENDS_OPEN:
                                goto case NetDefine.ServiceType.WEEKLYHOT_TRENDS_OPEN;
                            case NetDefine.ServiceType.WEEKLYHOT_TRENDS_OPEN:
                                // Hourly, daily and weekly trends share this shape: "trends" is an
                                // object whose first property's value holds the list, so for
                                // {"trends":{"k":[...]}} the list under "k" is used and any later
                                // keys are ignored.
                                var r = JsonConvert.DeserializeObject<JObject>(jsonStr);
                                var t = JsonConvert.DeserializeObject<List<Trend>>((r["trends"].First).First.ToString());
                                res = new HotTrends { Trends = t };
                                break;
                            case NetDefine.ServiceType.ADD_FAVORITE:
                                goto case NetDefine.ServiceType.CANCLE_FAVORITE;
                            case NetDefine.ServiceType.CANCLE_FAVORITE:
                                res = JsonConvert.DeserializeObject<JFavorite>(jsonStr);
                                break;
                            case NetDefine.ServiceType.DELETE_SINGLE_MESSAGE:
                                goto case NetDefine.ServiceType.SEND_MESSAGE;
                            case NetDefine.ServiceType.SEND_MESSAGE:
                                res = JsonConvert.DeserializeObject<JDirectMessage>(jsonStr);
                                break;
                            case NetDefine.ServiceType.EDIT_GROUP:
                                goto case NetDefine.ServiceType.DESTROY_GROUP;
                            case NetDefine.ServiceType.CREATE_GROUP:
                                goto case NetDefine.ServiceType.DESTROY_GROUP;
                            case NetDefine.ServiceType.DESTROY_GROUP:
                                res = JsonConvert.DeserializeObject<JGroup>(jsonStr);
                                break;
                            case NetDefine.ServiceType.GET_USER_GROUP:
                                // The body is an array and only its first element is returned as
                                // the group list.
                                JObject[] jos = JsonConvert.DeserializeObject<JObject[]>(jsonStr);
                                res = JsonConvert.DeserializeObject<JGroupList>(jos[0].ToString());
                                break;
                            case NetDefine.ServiceType.GROUP_LIST:
                                res = JsonConvert.DeserializeObject<JGroupList>(jsonStr);
                                break;
                            case NetDefine.ServiceType.MODIFY_USERINFO:
                                res = JsonConvert.DeserializeObject<JUser>(jsonStr);
                                break;
                            case NetDefine.ServiceType.PUSH_MODIFY:
                                goto case NetDefine.ServiceType.ACCOUNT_ACTIVATE;
                            case NetDefine.ServiceType.PUSH_ISWORKING:
                                goto case NetDefine.ServiceType.ACCOUNT_ACTIVATE;
                            case NetDefine.ServiceType.SPAM:
                                goto case NetDefine.ServiceType.ACCOUNT_ACTIVATE;
                            // This chain gathers several write-style calls whose replies are a
                            // plain JResult.
                            case NetDefine.ServiceType.ACCOUNT_ACTIVATE:
                                goto case NetDefine.ServiceType.DESTORY_TRENDS;
                            case NetDefine.ServiceType.DESTORY_TRENDS:
                                goto case NetDefine.ServiceType.ADD_USER_GROUP;
                            case NetDefine.ServiceType.ADD_USER_GROUP:
                                goto case NetDefine.ServiceType.DEAL_LOG;
                            case NetDefine.ServiceType.DEAL_LOG:
                                goto case NetDefine.ServiceType.DElETE_CONTACT_MESSAGE;
                            case NetDefine.ServiceType.DElETE_CONTACT_MESSAGE:
                                goto case NetDefine.ServiceType.UPLOAD_INFO;
                            case NetDefine.ServiceType.UPLOAD_INFO:
                                res = JsonConvert.DeserializeObject<JResult>(jsonStr);
                                break;
                            case NetDefine.ServiceType.INN_LOGIN:
                                res = JsonConvert.DeserializeObject<JInnerUser>(jsonStr);
                                break;
                            case NetDefine.ServiceType.FREE_LOOK_OPEN:
                                res = JsonConvert.DeserializeObject<JStatuesList>(jsonStr);
                                break;
                            case NetDefine.ServiceType.DAILYHOT_REPOST_OPEN:
                                goto case NetDefine.ServiceType.DAILYHOT_COMMENT_OPEN;
                            case NetDefine.ServiceType.DAILYHOT_COMMENT_OPEN:
                                goto case NetDefine.ServiceType.WEEKLYHOT_COMMENT_OPEN;
                            case NetDefine.ServiceType.WEEKLYHOT_COMMENT_OPEN:
                                goto case NetDefine.ServiceType.WEEKLYHOT_REPOST_OPEN;
                            case NetDefine.ServiceType.WEEKLYHOT_REPOST_OPEN:
                                res = JsonConvert.DeserializeObject<JStatus[]>(jsonStr);
                                break;
                            case NetDefine.ServiceType.SEARCH__MESSAGE_STATUSES:
                                res = JsonConvert.DeserializeObject<SearchWeiboResponse>(jsonStr);
                                break;
                            case NetDefine.ServiceType.GET_FAVORITES:
                                goto case NetDefine.ServiceType.REPOST_BY_ME;
                            case NetDefine.ServiceType.NEARBYTIMELINE:
                                goto case NetDefine.ServiceType.REPOST_BY_ME;
                            case NetDefine.ServiceType.FRIENDS_TIMELINE:
                                goto case NetDefine.ServiceType.REPOST_BY_ME;
                            case NetDefine.ServiceType.GROUP_TIMElINE:
                                goto case NetDefine.ServiceType.REPOST_BY_ME;
                            case NetDefine.ServiceType.MENTIONS:
                                goto case NetDefine.ServiceType.REPOST_BY_ME;
                            case NetDefine.ServiceType.USER_TIMELINE:
                                goto case NetDefine.ServiceType.REPOST_BY_ME;
                            case NetDefine.ServiceType.REPOST_BY_ME:
                                // Timeline-like types share one shape: the statuses array is
                                // unwrapped and returned as a List of JStatus, dropping paging
                                // fields of the wrapper.
                                JObject jobj = JsonConvert.DeserializeObject<JObject>(jsonStr);
                                res = JsonConvert.DeserializeObject<List<JStatus>>(jobj["statuses"].ToString());
                                break;
                            case NetDefine.ServiceType.GET_MESSAGE_BYID:
                                goto case NetDefine.ServiceType.REPOST_MESSAGE;
                            case NetDefine.ServiceType.UPLOAD_MESSAGE:
                                goto case NetDefine.ServiceType.REPOST_MESSAGE;
                            case NetDefine.ServiceType.UPLOAD_MESSAGE_PIC:
                                goto case NetDefine.ServiceType.REPOST_MESSAGE;
                            case NetDefine.ServiceType.REPOST_MESSAGE:
                                goto case NetDefine.ServiceType.DELETE_BLOG;
                            case NetDefine.ServiceType.DELETE_BLOG:
                                res = JsonConvert.DeserializeObject<JStatus>(jsonStr);
                                break;
                            case NetDefine.ServiceType.COMMENT_MESSAGE:
                                goto case NetDefine.ServiceType.REPLY_COMMENT;
                            case NetDefine.ServiceType.REPLY_COMMENT:
                                goto case NetDefine.ServiceType.DELETE_COMMENT;
                            case NetDefine.ServiceType.DELETE_COMMENT:
                                res = JsonConvert.DeserializeObject<JComment>(jsonStr);
                                break;
                            case NetDefine.ServiceType.COMMENTS_TIMELINE:
                                goto case NetDefine.ServiceType.COMMENTS_BYME;
                            case NetDefine.ServiceType.COMMENTS_BYME:
                                goto case NetDefine.ServiceType.COMMENTS_TOME;
                            case NetDefine.ServiceType.COMMENTS_TOME:
                                goto case NetDefine.ServiceType.COMMENTS_BYID;
                            case NetDefine.ServiceType.COMMENTS_BYID_ORG:
                                goto case NetDefine.ServiceType.COMMENTS_BYID;
                            case NetDefine.ServiceType.COMMENTS_BYID:
                                goto case NetDefine.ServiceType.COMMENTS_MENTION;
                            case NetDefine.ServiceType.COMMENTS_MENTION:
                                res = JsonConvert.DeserializeObject<JCommentsList>(jsonStr);
                                break;
                            case NetDefine.ServiceType.UPDATE_REMARK:
                                goto case NetDefine.ServiceType.REMOVE_FROM_BLACKLIST;
                            case NetDefine.ServiceType.GET_USER_INFO:
                                goto case NetDefine.ServiceType.REMOVE_FROM_BLACKLIST;
                            case NetDefine.ServiceType.FRIENDSHIP_CREATE:
                                goto case NetDefine.ServiceType.REMOVE_FROM_BLACKLIST;
                            case NetDefine.ServiceType.FRIENDSHIP_DESDROY:
                                goto case NetDefine.ServiceType.REMOVE_FROM_BLACKLIST;
                            case NetDefine.ServiceType.DESTORY_FANS:
                                goto case NetDefine.ServiceType.REMOVE_FROM_BLACKLIST;
                            case NetDefine.ServiceType.ADD_TO_BLACKLIST:
                                goto case NetDefine.ServiceType.REMOVE_FROM_BLACKLIST;
                            case NetDefine.ServiceType.REMOVE_FROM_BLACKLIST:
                                res = JsonConvert.DeserializeObject<JUser>(jsonStr);
                                break;
                            case NetDefine.ServiceType.NEARYBYUSER:
                                goto case NetDefine.ServiceType.GET_FRIENDS;
                            case NetDefine.ServiceType.GET_FRIENDS:
                                goto case NetDefine.ServiceType.GET_FANS;
                            case NetDefine.ServiceType.GET_FANS:
                                res = JsonConvert.DeserializeObject<JUserList>(jsonStr);
                                break;
                            case NetDefine.ServiceType.VERIFY_CREDENTIALS:
                                res = JsonConvert.DeserializeObject<JUser>(jsonStr);
                                break;
                            case NetDefine.ServiceType.SEND_DIRECT_MESSAGE:
                                goto case NetDefine.ServiceType.MESSAGES_WITH;
                            case NetDefine.ServiceType.MESSAGES_WITH:
                                res = JsonConvert.DeserializeObject<JDirectMessage>(jsonStr);
                                break;
                            case NetDefine.ServiceType.DIRECT_MESSAGES:
                                goto case NetDefine.ServiceType.DIRECT_MESSAGES_SENT;
                            case NetDefine.ServiceType.DIRECT_MESSAGES_SENT:
                                res = JsonConvert.DeserializeObject<List<JDirectMessage>>(jsonStr);
                                break;
                            case NetDefine.ServiceType.COMMENT_FOWARD_COUNT:
                                res = JsonConvert.DeserializeObject<List<JCount>>(jsonStr);
                                break;
                            case NetDefine.ServiceType.GET_UNREAD_MESSAGE:
                                res = JsonConvert.DeserializeObject<JUnreadCount>(jsonStr);
                                break;
                            case NetDefine.ServiceType.PUSH_INSTALL:
                                goto case NetDefine.ServiceType.BLACKLIST_EXIST;
                            case NetDefine.ServiceType.PUSH_CHANGE:
                                goto case NetDefine.ServiceType.BLACKLIST_EXIST;
                            case NetDefine.ServiceType.PUSH_CHECK:
                                goto case NetDefine.ServiceType.BLACKLIST_EXIST;
                            case NetDefine.ServiceType.RESET_COUNT:
                                goto case NetDefine.ServiceType.BLACKLIST_EXIST;
                            case NetDefine.ServiceType.BLACKLIST_EXIST:
                                goto case NetDefine.ServiceType.UPLOAD_VCARD;
                            case NetDefine.ServiceType.UPLOAD_VCARD:
                                res = JsonConvert.DeserializeObject<JResult>(jsonStr);
                                break;
                            case NetDefine.ServiceType.MESSAGE_CONTACT_USERS:
                                res = JsonConvert.DeserializeObject<ContactUserList>(jsonStr);
                                break;
                            case NetDefine.ServiceType.GET_BLACKLIST:
                                res = JsonConvert.DeserializeObject<JBlackList>(jsonStr);
                                break;
                            case NetDefine.ServiceType.SEARCH_USER:
                                goto case NetDefine.ServiceType.HOT_USER;
                            case NetDefine.ServiceType.HOT_USER:
                                // User search and hot users both unwrap the "users" array into a
                                // List of JUser.
                                JObject jsOb = JsonConvert.DeserializeObject<JObject>(jsonStr);
                                res = JsonConvert.DeserializeObject<List<JUser>>(jsOb["users"].ToString());
                                break;
                            case NetDefine.ServiceType.AT_USERS:
                                if (jsonStr == "{}")
                                {
                                    res= null;
                                    break;
                                }
                                res = JsonConvert.DeserializeObject<List<Suggestion>>(jsonStr);
                                break;
                            case NetDefine.ServiceType.QUERY_MID:
                                res = JsonConvert.DeserializeObject<JResMid>(jsonStr);
                                break;
                            case NetDefine.ServiceType.URL_L_TO_S:
                                // The first property's value holds the converted URL list;
                                // property names are not checked.
                                JObject jUrlsO = JsonConvert.DeserializeObject<JObject>(jsonStr);
                                res = JsonConvert.DeserializeObject<List<LToSUrl>>(jUrlsO.First.First.ToString());
                                break;
                            case NetDefine.ServiceType.UPLOAD_INIT:
                                goto case NetDefine.ServiceType.UPLOAD_WHOLE;
                            case NetDefine.ServiceType.UPLOAD_CHUNK:
                                goto case NetDefine.ServiceType.UPLOAD_WHOLE;
                            case NetDefine.ServiceType.UPLOAD_MERGE:
                                goto case NetDefine.ServiceType.UPLOAD_WHOLE;
                            case NetDefine.ServiceType.UPLOAD_WHOLE:
                                UploadInitRes jUploadRes = null;
                                // File-service uploads report errors in the body itself. err_code
                                // "0" deserializes the full UploadInitRes. Any other code builds
                                // an UploadInitRes with the parsed number and err_msg, or empty
                                // text when err_msg is missing. A missing or empty err_code gives
                                // null, and a non-numeric code throws and becomes 008.
                                JObject o = JObject.Parse(jsonStr);
                                var errCode = o["err_code"];
                                var errMsg = o["err_msg"];
                                if (errCode != null)
                                {
                                    string errCodeStr = errCode.ToString();
                                    if (!string.IsNullOrEmpty(errCodeStr))
                                    {
                                        if ("0" == errCodeStr)//相等，则是请求成功
                                        {
                                            jUploadRes = JsonConvert.DeserializeObject<UploadInitRes>(jsonStr);
                                        }
                                        else {
                                            jUploadRes = new UploadInitRes { ErrCode = int.Parse(errCodeStr), ErrMsg = errMsg != null ? errMsg.ToString() : "" };
                                        }
                                    }
                                }
                                res = jUploadRes;
                                break;
                            case NetDefine.ServiceType.GET_ATTACHMENT_URL:
                                res = JsonConvert.DeserializeObject<GetAttanchmentInfo>(jsonStr);
                                break;
                            case NetDefine.ServiceType.UPLOADPROFILEIMAGE:
                                res = JsonConvert.DeserializeObject<JUser>(jsonStr);
                                break;
                            case NetDefine.ServiceType.WIDGET_INFO:
                                // The widget data is the value of the body's first property.
                                var jwo= JObject.Parse(jsonStr);
                                res = JsonConvert.DeserializeObject<JWidget>(jwo.First.First.ToString());
                                break;
                            case NetDefine.ServiceType.GET_SHORTURLINFO:
                                res = JsonConvert.DeserializeObject<ShortURLInfo[]>(jsonStr);
                                break;
                            // Types with no JSON branch are logged and yield null while the call
                            // still counts as a success.
                            default:
                                Logger.Warn("logic is not integrite，message1.");
                                break;
                        }//switch(type)
                    }
                }
                catch (Exception ex)
                {
                    // Rethrown so AsyncCallback turns the failure into an 008 ErrorRes.
                    Logger.Warn("Exception in JsonToObject,message:" + ex.Message);
                    throw ex;
                }
            }//using (StreamReader sr = new StreamReader(response.ContentStream))
            return res;
        }

        /// <summary>
        /// Decodes XML bodies for the few types that still use them. Each branch uses an
        /// XmlSerializer over ContentStream or reads Content as text. Types with no branch,
        /// including the MSG_BY_SINCEID chain, return null. The stream is closed before returning.
        /// </summary>
        private static object XMLToObject(NetDefine.ServiceType type, RestResponse response, StateInfo state,out bool ifHasMore)
        {
            object res = null;

            // The out flag is set to true for every type and nothing here changes it.
            ifHasMore = true;
            Stream stream = response.ContentStream;

            // Deserialize the stream to an object
            switch (type)
            {
                case NetDefine.ServiceType.GET_VERSION:
                    res = new XmlSerializer(typeof(NetDefine.GetVersionRes)).Deserialize(stream);
                    break;
                case NetDefine.ServiceType.GET_MAP_IMAGE:
                    res = new XmlSerializer(typeof(NetDefine.GetMapImageRes)).Deserialize(stream);
                    break;
                case NetDefine.ServiceType.ISMOBILEBINDED:
                    res = new XmlSerializer(typeof(NetDefine.PhoneStatus)).Deserialize(stream);
                    break;
                case NetDefine.ServiceType.GET_EMOTIONS:
                    // Emotions are returned as the raw body string for the caller to parse.
                    res = response.Content;
                    break;
                case NetDefine.ServiceType.PUSH_INSTALL:
                    goto case NetDefine.ServiceType.PUSH_CHECK;
                case NetDefine.ServiceType.PUSH_CHANGE:
                    goto case NetDefine.ServiceType.PUSH_CHECK;
                case NetDefine.ServiceType.PUSH_CHECK:
                    goto case NetDefine.ServiceType.DESTORY_TRENDS;
                case NetDefine.ServiceType.DESTORY_TRENDS:
                    {
                        res = new XmlSerializer(typeof(NetDefine.Result)).Deserialize(stream);
                        break;
                    }
                case NetDefine.ServiceType.DEAL_LOG:
                    {
                        res = new XmlSerializer(typeof(NetDefine.InnerResult)).Deserialize(stream);
                        break;
                    }
                case NetDefine.ServiceType.INNERID_TO_OPEN:
                    {
                        // Pulls the last quoted value out of the body: for {"id":"abc"} the text
                        // is cut before the last quote to {"id":"abc, then everything after the
                        // remaining last quote is kept, giving "abc".
                        string strId = response.Content;
                        strId = strId.Substring(0, strId.LastIndexOf("\""));
                        int sinx = strId.LastIndexOf("\"") + 1;
                        strId = strId.Substring(sinx);
                        res = new NetDefine.ReturnID { ID = strId };
                    }
                    break;
                case NetDefine.ServiceType.URL_L_TO_S:
                    // The body is parsed once to see whether a result element exists, which picks
                    // the short-to-long or long-to-short result type for the stream
                    // deserialization.
                    var xml = XElement.Parse(response.Content);
                    if (xml.Element("result") != null)
                    {
                        res = new XmlSerializer(typeof(NetDefine.UrlConvertStoL)).Deserialize(stream);
                    }
                    else
                    {
                        res = new XmlSerializer(typeof(NetDefine.UrlConvertLtoS)).Deserialize(stream);
                    }
                    break;
                case NetDefine.ServiceType.DElETE_CONTACT_MESSAGE:
                    goto case NetDefine.ServiceType.DELETE_SINGLE_MESSAGE;
                case NetDefine.ServiceType.DELETE_SINGLE_MESSAGE:
                    {
                        res = new XmlSerializer(typeof(NetDefine.InnerResult)).Deserialize(stream);
                    }
                    break;
                case NetDefine.ServiceType.GET_TRENDS:
                    goto case NetDefine.ServiceType.MSG_BY_SINCEID;
                case NetDefine.ServiceType.FOLLOW_TREND:
                    goto case NetDefine.ServiceType.MSG_BY_SINCEID;
                case NetDefine.ServiceType.GET_SEARCH_ICON:
                    goto case NetDefine.ServiceType.MSG_BY_SINCEID;
                // These types fall to default and yield null, so XML replies for them carry no
                // data.
                case NetDefine.ServiceType.MSG_BY_SINCEID:
                    goto default;
                default:
                    break;
            }

            // Closed here because XMLToObject reads the stream directly rather than through a
            // disposing reader.
            stream.Close();

            return res;
        }


#endregion

        /// <summary>
        /// Picks the base address from the type's number. ISMOBILEBINDED and the three proxy push
        /// types are special-cased first. Then types up to 2 go public, and 6 to 1043 go to
        /// GetInnerApiUrl. Everything else, including 3 to 5 unless special-cased, goes to the
        /// file-service base.
        /// </summary>
        private string GetRequestUrl(NetDefine.ServiceType type)
        {
            // Tested before the range checks so this type keeps its own base whatever its number
            // is.
            if (type == NetDefine.ServiceType.ISMOBILEBINDED)
            {
                return innerV3ApiUrl;
            }
            if ((int)type <= lastPublicApiType)
            {
                return publicApiUrl;
            }
            // The proxy push types go to the push base whatever band their numbers fall into.
            if (type == NetDefine.ServiceType.PUSH_INSTALL
                || type == NetDefine.ServiceType.PUSH_CHANGE
                || type == NetDefine.ServiceType.PUSH_CHECK)
            {
                return publicPushUrl;
            }
            // Same band as the one that gets the wm/from/ua suffix in ConfigureRequest and basic
            // credentials instead of OAuth 1.0.
            if ((int)type >= firstInnerApiType && (int)type < firstWeipanApiType)
            {
                return GetInnerApiUrl();
            }
            return weipanApiUrl;
        }

        /// <summary>
        /// Starts one asynchronous call whose result arrives through AsyncCallback. The work runs
        /// on a thread-pool thread and this method returns at once. A null from ConfigureRequest
        /// ends the work silently unless ConfigureRequest already reported through reportError. The
        /// uiList argument is not used.
        /// </summary>
        public virtual void NetRequest(NetDefine.ServiceType type, NetDefine.CmdBase data, NetDefine.DataType dataType = NetDefine.DataType.XML,
            object uiList = null)
        {
            ThreadPool.QueueUserWorkItem(p =>
            {
                // A fresh client per call; ctlNetStop is pointed at it so NetStopRequest can
                // cancel the newest request.
                RestClient netC = new RestClient();
                ctlNetStop = netC;//just for stop
                // Builds the request before the base address is chosen; ConfigureRequest may
                // already have called the callbacks with an 021 error before returning null.
                var request = ConfigureRequest(type, data, dataType);
                if (request == null)
                {
                    Logger.Fatal("request is null! ConfigureRequest return null.");
                    return;
                }
                // Read when the request is configured, so an https failure flagged by an earlier
                // response moves later requests to http.
                netC.Authority = GetRequestUrl(type);
                // Set on every client this class creates; the same applies in NetRequest<T>.
                netC.HasElevatedPermissions = true;
                string requestId = "";
                // When data is given, its requestId and _queueId are read with .Length, so both
                // must be non-null strings; with no data the ids stay empty.
                if (data != null)
                {
                    if (data.requestId.Length != 0)
                        requestId = data.requestId;
                }
                string queueID = "";
                if (data != null)
                {
                    if (data._queueId.Length != 0)
                        queueID = data._queueId;
                }

                // The batch count call is left out of the log; every other request logs its
                // parameters here.
                if (NetDefine.ServiceType.COMMENT_FOWARD_COUNT != type)
                {
                    Logger.Info(() =>
                    {
                        StringBuilder describ = new StringBuilder();
                        describ.Append(string.Format("Request ServerID:{0},Param:", type));
                        var pc = request.Parameters;
                        if (pc != null && pc.Count > 0)
                        {
                            foreach (var pair in pc)
                            {
                                // The c, s, p, gsid and source parameters are left out of the log
                                // line; everything else is written as name=value.
                                if ("source" == pair.Name
                                    || "c" == pair.Name
                                    || "s" == pair.Name
                                    || "p" == pair.Name
                                    || "gsid" == pair.Name)
                                { continue; }
                                describ.Append(string.Format("{0}={1} ", pair.Name, pair.Value));
                            }
                        }
                        else
                        {
                            describ.Append("无");
                        }
                        return describ.ToString();
                    });
                }

                // The argument and data type are kept so a possible http retry in AsyncCallback
                // can rebuild the same request.
                StateInfo _state = new StateInfo { dataType = dataType, requestParam = data };
                _state.dataType = dataType;
                // Upload progress is relayed through ProgressNotify to this instance's
                // FileProgress handler.
                netC.FileProgress += new EventHandler<FileProgressEventArgs>(ProgressNotify);
                // The completion lambda captures the type, ids and state of this call so
                // AsyncCallback can report them back.
                netC.BeginRequest(request, (request1, response1, my) =>
                {
                    AsyncCallback(request1, response1, my, type, requestId, _state, queueID);
                });
            });
        }

        /// <summary>
        /// Generic variant whose response is decoded as T by AsyncCallback&lt;T&gt;. Unlike
        /// NetRequest it configures the request before creating the client and does not log
        /// parameters at this level. It still relies on ConfigureRequest's own logging.
        /// </summary>
        public void NetRequest<T>(NetDefine.ServiceType type, NetDefine.CmdBase data, NetDefine.DataType dataType = NetDefine.DataType.XML,
            object uiList = null)
        {
            ThreadPool.QueueUserWorkItem(p =>
            {
                // On null the failure is logged with the type and nothing is sent.
                RestRequest request = ConfigureRequest(type, data, dataType);
                if (request == null)
                {
                    Logger.Warn("ConfigureRequest Failed,type:" + type);
                    return;
                }
                RestClient restClient = new RestClient();
                ctlNetStop = restClient;//just for stop

                restClient.Authority = GetRequestUrl(type);
                restClient.HasElevatedPermissions = true;
                string requestId = "";
                if (data != null)
                {
                    if (data.requestId.Length != 0)
                        requestId = data.requestId;
                }
                string queueID = "";
                if (data != null)
                {
                    if (data._queueId.Length != 0)
                        queueID = data._queueId;
                }

                StateInfo _state = new StateInfo { dataType = dataType, requestParam = data };
                restClient.FileProgress += new EventHandler<FileProgressEventArgs>(ProgressNotify);
                restClient.BeginRequest(request, (request1, response1, my) =>
                {
                    AsyncCallback<T>(request1, response1, my, type, requestId, _state, queueID);
                });
            });
        }

        /// <summary>
        /// Derives the eight-character s signature from a string, in practice a user id or login
        /// name joined with ServiceData.MD5Key. Eight characters are picked at fixed positions of
        /// the MD5 text and lower-cased. The last non-empty input is cached.
        /// </summary>
        private static string GetSValue(string param)
        {
            // Cache hit compares ignoring case. Any other input recomputes and replaces the single
            // cached pair, so alternating inputs always recompute.
            if (!string.IsNullOrEmpty(prevInputSParam) && !string.IsNullOrEmpty(prevSValue)
                && prevInputSParam.Equals(param, StringComparison.InvariantCultureIgnoreCase))
            {
                return prevSValue;
            }
            // Null or empty input gives an empty signature and is not cached.
            if (string.IsNullOrEmpty(param))
            {
                return "";
            }
            // The hash text must have at least 28 characters, since index 27 is read.
            string md5Str = MD5.GetMd5String(param);
            // Positions 1, 5, 2, 10, 17, 9, 25, 27 in that order: for a hash text
            // "0123456789abcdef0123456789abcdef" this gives "152a199b".
            string sValue = new string(new char[] { md5Str[1], md5Str[5], md5Str[2], md5Str[10], md5Str[17], md5Str[9], md5Str[25], md5Str[27] });
            sValue = sValue.ToLower();
            // Stored only after a full computation, so the cache never holds a value for an empty
            // input.
            prevSValue = sValue;
            prevInputSParam = param;
            return sValue;
        }

        /// <summary>
        /// True for types numbered 50 to 57 inclusive.
        /// </summary>
        private bool IsTalnenexSquareRequest(NetDefine.ServiceType type)
        {
            if ((int)type >= firstTalnenexSquareType && (int)type <= lastTalnenexSquareType)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds the RestRequest for one call and returns null when it cannot. First come the
        /// common parameters (c, i, session s/gsid, lang). Credentials follow, then the per-type
        /// path, method and fields from the big switch, and last the inner-band query suffix and a
        /// currTime parameter. Validation failures call reportError before returning null. Some
        /// early null returns report nothing, and then no callback fires at all.
        /// </summary>
        private RestRequest ConfigureRequest(NetDefine.ServiceType type, NetDefine.CmdBase data, NetDefine.DataType dataType = NetDefine.DataType.XML)
        {
            // Encoding is UTF-8 for every request; the setting below it is applied to all requests
            // as well.
            RestRequest request = new RestRequest();
            request.DecompressionMethods = (Hammock.Silverlight.Compat.DecompressionMethods)4;
            request.Encoding = Encoding.UTF8;

            // Current session user; ACCOUNT_ACTIVATE may not have one yet and then takes the id
            // from its argument.
            string userId = DataMgr.Instance.CurrentUserID;
            // When no user is signed in, data for this type must be an AccountActivateArg; a
            // different type would make the cast null and the next line would fail.
            if (type == NetDefine.ServiceType.ACCOUNT_ACTIVATE && string.IsNullOrEmpty(userId))
            {
                var activateUserArg = data as NetDefine.AccountActivateArg;
                if (!string.IsNullOrEmpty(activateUserArg._userId))
                    userId = activateUserArg._userId;
            }
            // c and i are added to every request that gets this far, before any type-specific
            // check.
            request.AddParameter("c", ServiceData.ClientName);
            request.AddParameter("i", IValue);
            // The per-user signature applies only with a known user and a type number strictly
            // above 6, so type 6 itself is excluded.
            if (!string.IsNullOrEmpty(userId) && (int)type > firstInnerApiType)
            {
                // The 19 to 24 band is inside the outer condition yet gets neither the per-user
                // pair nor the square pair.
                if ((int)type < firstNoSessionType || (int)type > lastNoSessionType)
                {
                    // s is the user id plus the shared key hashed by GetSValue, sent next to the
                    // session gsid.
                    request.AddParameter("s", GetSValue(userId + ServiceData.MD5Key));
                    string currentGsid = DataMgr.Instance.CurrentGSID;
                    // Activation before any session exists takes the gsid from the argument, the
                    // same way as the user id above.
                    if (type == NetDefine.ServiceType.ACCOUNT_ACTIVATE && string.IsNullOrEmpty(currentGsid))
                    {
                        var activateGsidArg = data as NetDefine.AccountActivateArg;
                        if (!string.IsNullOrEmpty(activateGsidArg._gsid))
                            currentGsid = activateGsidArg._gsid;
                    }
                    request.AddParameter("gsid", currentGsid);
                }
            }
            else if (IsTalnenexSquareRequest(type))
            {
                // Only reached when there is no current user or the type is 6 or lower; a
                // signed-in user's square requests carry the user's own pair instead.
                request.AddParameter("s", GetSValue(uidForTalnenexSquare + ServiceData.MD5Key));
                request.AddParameter("gsid", gsidForTalnenexSquare);
            }

            // Activation always sends "zh-cn"; every other type sends CurrentLanguage with '-'
            // turned into '_', for example "zh-HK" becomes "zh_HK".
            if (type == NetDefine.ServiceType.ACCOUNT_ACTIVATE)
            {
                request.AddParameter("lang", "zh-cn");
            }
            else if (!string.IsNullOrEmpty(CurrentLanguage))
            {
                request.AddParameter("lang", CurrentLanguage.Replace('-', '_'));
            }

            // 参数错误时通知上层
            Action<string> reportError = (errMsg) =>
            {
                // reportError sends error code 021 with the given message to otherCallBack and
                // also, as an ErrorRes with success false, to insideCallBack, using the argument's
                // ids when data is present. Callers return null right after, and NetRequest then
                // sends nothing, so this is the only callback the request produces.
                if (otherCallBack != null)
                {
                    otherCallBack(type, new otherCallbackResponse
                    {
                        _requestID = data != null ? data.requestId : "",
                        _queueID = data != null ? data._queueId : "",
                        _errCode = "021",
                        _specificCode = "",
                        _content = errMsg,
                        _stream = null
                    });
                }
                if (insideCallBack != null)
                {
                    NetDefine.ErrorRes errorRes = new NetDefine.ErrorRes { ErrCode = "021", ErrInfo = errMsg };
                    ResState errorState = new ResState
                    {
                        requestID = data != null ? data.requestId : "",
                        queueID = data != null ? data._queueId : ""
                    };
                    insideCallBack(type, false, errorRes, errorState);
                }
            };

            // With OAuth2 on, only the bearer-style header is added and data must be non-null,
            // since its token is read directly; no other credentials are attached.
            if (ifOAuth2)
            {
                request.AddHeader("Authorization", string.Format("OAuth2 {0}", data.acessToken));
            }
            else
            {
                IWebCredentials credentials = null;
                // Types below 6 or from 1044 are signed with OAuth 1.0; the 6 to 1043 band relies
                // on the s/gsid parameters and gets empty basic credentials.
                if ((int)type < firstInnerApiType || (int)type >= firstWeipanApiType)
                {
                    string accessToken = "";
                    string accessTokenSecret = "";
                    // The argument's own token pair wins only when both parts are present;
                    // otherwise the stored tokens of the current account are used.
                    if (data != null && !string.IsNullOrEmpty(data.acessToken) && !string.IsNullOrEmpty(data.accessTokenSecret))
                    {
                        accessToken = data.acessToken;
                        accessTokenSecret = data.accessTokenSecret;
                    }
                    else
                    {
                        DataMgr.Instance.GetCurrentTokenInfo(out accessToken, out accessTokenSecret);
                    }
                    // A missing token cannot be signed, so the request is abandoned with an 021
                    // report.
                    if (string.IsNullOrEmpty(accessToken))
                    {
                        Logger.Fatal("AccessToken is null,logic must be wrong.");
                        reportError("AccessToken is null.");
                        return null;
                    }
                    // HMAC-SHA1 signature carried in the Authorization header, built from the app
                    // key and secret plus the user's token pair.
                    credentials = new OAuthCredentials
                    {
                        Type = OAuthType.ProtectedResource,
                        SignatureMethod = OAuthSignatureMethod.HmacSha1,
                        ParameterHandling = OAuthParameterHandling.HttpAuthorizationHeader,
                        ConsumerKey = ServiceData.AppKey,
                        ConsumerSecret = ServiceData.AppSecret,
                        Token = accessToken,
                        TokenSecret = accessTokenSecret,
                        Version = "1.0"
                    };
                }
                else
                {
                    // Placeholder credentials with empty user name and password for the inner
                    // band.
                    credentials = new BasicAuthCredentials { Username = "", Password = "" };
                }
                request.Credentials = credentials;
            }

            // Only some paths append this suffix; the rest send no extension whatever data type is
            // requested.
            string ext = dataType == NetDefine.DataType.XML ? ".xml" : ".json";

            // Each case sets path, method and fields from the argument cast to its expected
            // NetDefine type. Many cases cast with 'as' and use the result without a null check,
            // so passing the wrong argument type throws on a pool thread instead of reaching
            // reportError. Casts that are checked report "param data type error." with code 021.
            switch (type)
            {
                case NetDefine.ServiceType.ISTRENDSFOLLOWED:
                    request.Path = "/trends/is_follow";
                    request.Method = WebMethod.Get;
                    request.AddParameter("trend_name", (data as NetDefine.IsTrendsFollowArg).TrendName);
                    break;
                case NetDefine.ServiceType.ISMOBILEBINDED:
                    request.Path = "/interface/f/ttt/v3/mobilebind.php";
                    request.Method = WebMethod.Get;
                    break;
                // Uses the base CmdBase directly, so any argument type works here; the captcha
                // fields are added only when both the code and the captcha id are set.
                case NetDefine.ServiceType.GET_CONTACTS:
                    var contactCmd = data;
                    request.Path = "/contacts/get_contact_talnenex";
                    request.Method = WebMethod.Post;
                    request.AddParameter("gdid", DeviceMd5UniqueId);
                    if (!string.IsNullOrEmpty(contactCmd.CptCode) && !string.IsNullOrEmpty(contactCmd.Cpt))
                    {
                        request.AddParameter("cpt", contactCmd.Cpt);
                        request.AddParameter("code", contactCmd.CptCode);
                        if (!string.IsNullOrEmpty(contactCmd.CptEntry))
                            request.AddParameter("entry", contactCmd.CptEntry);
                    }
                    break;
                case NetDefine.ServiceType.UPLOAD_VCARD:
                    var vcardArg = data as NetDefine.UploadVcardArg;
                    request.Path = "/contacts/upload_vcard";
                    request.Method = WebMethod.Post;
                    string vcardFileName = Path.GetFileName(vcardArg.VcardFilePath);
                    // Uploads the vCard file from the given path under the field vcard_file, named
                    // after the file's last path segment.
                    request.AddFile("vcard_file", vcardFileName, vcardArg.VcardFilePath);
                    request.AddParameter("gdid", DeviceMd5UniqueId);
                    request.AddParameter("user_id", userId);
                    break;
                case NetDefine.ServiceType.SPAM:
                    var spamArg = data as NetDefine.SpamArg;
                    request.Path = "/report/spam";
                    request.Method = WebMethod.Post;
                    request.AddParameter("url", spamArg.Url);
                    request.AddParameter("content", spamArg.Content);
                    request.AddParameter("type", spamArg.Type.ToString());
                    if (!string.IsNullOrEmpty(spamArg.Rid))
                        request.AddParameter("rid", spamArg.Rid);
                    request.AddParameter("class_id", spamArg.Class_Id.ToString());
                    break;
                // Optional profile fields are sent only when non-empty, and each must be non-null
                // since .Length is read; nickname and gender are always sent.
                case NetDefine.ServiceType.ACCOUNT_ACTIVATE:
                    var activateArg = data as NetDefine.AccountActivateArg;
                    request.Path = "/account/activate";
                    request.Method = WebMethod.Post;
                    request.AddParameter("nickname", activateArg._nickname);
                    request.AddParameter("gender", activateArg._gender);
                    if (activateArg._province.Length > 0)
                        request.AddParameter("province", activateArg._province);
                    if (activateArg._city.Length > 0)
                        request.AddParameter("city", activateArg._city);
                    if (activateArg._email.Length > 0)
                        request.AddParameter("email", activateArg._email);
                    if (activateArg._birth.Length > 0)
                        request.AddParameter("birth", activateArg._birth);
                    if (!string.IsNullOrEmpty(activateArg.CptCode) && !string.IsNullOrEmpty(activateArg.Cpt))
                    {
                        request.AddParameter("cpt", activateArg.Cpt);
                        request.AddParameter("code", activateArg.CptCode);
                        if (!string.IsNullOrEmpty(activateArg.CptEntry))
                            request.AddParameter("entry", activateArg.CptEntry);
                    }
                    break;
                case NetDefine.ServiceType.GET_NOTIFICATIONS:
                    var noticeMsg = data as NetDefine.NormalMessages;
                    request.Path = "/notification/receive_list";
                    request.Method = WebMethod.Get;
                    request.AddParameter("page", noticeMsg._page);
                    request.AddParameter("count", noticeMsg._count);
                    break;
                case NetDefine.ServiceType.GET_NOTIFICATIONS_APPLIST:
                    var appListMsg = data as NetDefine.NormalMessages;
                    request.Path = "/notification/apps_list";
                    request.Method = WebMethod.Get;
                    request.AddParameter("page", appListMsg._page);
                    request.AddParameter("count", appListMsg._count);
                    break;
                case NetDefine.ServiceType.GET_NOTIFICATIONS_BYAPP:
                    var byAppArg = data as NetDefine.GetNotificationByAppArg;
                    request.Path = "/notification/receive_list_by_app";
                    request.Method = WebMethod.Get;
                    request.AddParameter("appkey62", byAppArg.AppKey62);
                    request.AddParameter("page", byAppArg.Page.ToString());
                    request.AddParameter("count", byAppArg.Count.ToString());
                    break;
                case NetDefine.ServiceType.GEOTOADDRESS:
                    var geoArg = data as NetDefine.GeoToAddressArg;
                    request.Path = "/location/geo_to_address";
                    request.Method = WebMethod.Get;
                    request.AddParameter("coordinate", geoArg.Coordinate);
                    break;
                case NetDefine.ServiceType.NEARYBYUSER:
                    var nearbyUserArg = data as NetDefine.NearByUserArg;
                    request.Path = "/place/nearby_users";
                    request.Method = WebMethod.Get;
                    request.AddParameter("lat", nearbyUserArg.Lat);
                    request.AddParameter("long", nearbyUserArg.Long);
                    if (!string.IsNullOrEmpty(nearbyUserArg.Range))
                        request.AddParameter("range", nearbyUserArg.Range);
                    if (!string.IsNullOrEmpty(nearbyUserArg.Page))
                        request.AddParameter("page", nearbyUserArg.Page);
                    if (!string.IsNullOrEmpty(nearbyUserArg.Count))
                        request.AddParameter("count", nearbyUserArg.Count);
                    if (!string.IsNullOrEmpty(nearbyUserArg.StartTime))
                        request.AddParameter("starttime", nearbyUserArg.StartTime);
                    if (!string.IsNullOrEmpty(nearbyUserArg.EndTime))
                        request.AddParameter("endtime", nearbyUserArg.EndTime);
                    // trim_status is always sent, as the argument's value converted to text.
                    request.AddParameter("trim_status", nearbyUserArg.TrimStatus.ToString());
                    break;
                case NetDefine.ServiceType.UPDATE_REMARK:
                    var updateRemarkArg = data as NetDefine.UpdateRemarkArg;
                    request.Path = "/friendships/remark_update";
                    request.Method = WebMethod.Get;
                    request.Parameters.Add("uid", updateRemarkArg.Uid);
                    request.Parameters.Add("remark", updateRemarkArg.Remark);
                    break;
                case NetDefine.ServiceType.GET_REMARKBATCH:
                    var getRemarkArg = data as NetDefine.GetRemarkArg;
                    request.Path = "/friendships/remark_batch";
                    request.Method = WebMethod.Get;
                    request.Parameters.Add("uids", getRemarkArg.Uids);
                    break;
                case NetDefine.ServiceType.GET_CAPTCHA:
                    request.Path = "/captcha/get";
                    request.Method = WebMethod.Get;
                    break;
                case NetDefine.ServiceType.GET_ALL_FRIENDSOFGROUP:
                    var allMemberArg = data as NetDefine.MemberOfGroupArg;
                    request.Path = "/groups/allmembers";
                    request.Method = WebMethod.Get;
                    request.Parameters.Add("list_id", allMemberArg.ListID);
                    break;
                case NetDefine.ServiceType.GET_FRIENDSOFGROUP:
                    var memberArg = data as NetDefine.MemberOfGroupArg;
                    request.Path = "/groups/members";
                    request.Method = WebMethod.Get;
                    request.Parameters.Add("list_id", memberArg.ListID);
                    request.Parameters.Add("count", memberArg.Count.ToString());
                    request.Parameters.Add("cursor", memberArg.Cursor.ToString());
                    break;
                case NetDefine.ServiceType.GET_HOT_CATEGORY:
                    request.Path = "/ranks/hot_category";
                    request.Method = WebMethod.Get;
                    break;
                case NetDefine.ServiceType.GET_GROUPANDFRIENDS:
                    request.Path = "/groups/groupuserall";
                    request.Method = WebMethod.Get;
                    break;
                case NetDefine.ServiceType.GETPOIBYGEO:
                    var poiArg = data as NetDefine.SearchPOIArg;
                    request.Method = WebMethod.Get;
                    request.Path = "/place/nearby_pois";
                    request.AddParameter("lat", poiArg.lat);
                    request.AddParameter("long", poiArg.lon);
                    request.AddParameter("count", poiArg.count.ToString());
                    request.AddParameter("page", poiArg.start.ToString());
                    if (!string.IsNullOrEmpty(poiArg.keyword))
                        request.AddParameter("q", poiArg.keyword);
                    break;
                case NetDefine.ServiceType.SHARE_POSITION:
                    var shareCmd = data as NetDefine.SharePositioCmd;
                    request.Method = WebMethod.Get;
                    request.Path = "place/share_position";
                    if (!string.IsNullOrEmpty(shareCmd.IsShare))
                        request.AddParameter("share", shareCmd.IsShare);
                    break;
                case NetDefine.ServiceType.NEARBYTIMELINE:
                    var nearbyTimelineArg = data as NetDefine.NearByUserArg;
                    request.Path = "/place/nearby_timeline";
                    request.Method = WebMethod.Get;
                    request.AddParameter("lat", nearbyTimelineArg.Lat);
                    request.AddParameter("long", nearbyTimelineArg.Long);
                    if (!string.IsNullOrEmpty(nearbyTimelineArg.Range))
                        request.AddParameter("range", nearbyTimelineArg.Range);
                    if (!string.IsNullOrEmpty(nearbyTimelineArg.Count))
                        request.AddParameter("count", nearbyTimelineArg.Count);
                    if (!string.IsNullOrEmpty(nearbyTimelineArg.Page))
                        request.AddParameter("page", nearbyTimelineArg.Page);
                    if (!string.IsNullOrEmpty(nearbyTimelineArg.StartTime))
                        request.AddParameter("starttime", nearbyTimelineArg.StartTime);
                    if (!string.IsNullOrEmpty(nearbyTimelineArg.EndTime))
                        request.AddParameter("endtime", nearbyTimelineArg.EndTime);
                    break;
                case NetDefine.ServiceType.VERIFY_CREDENTIALS:
                    request.Path = "/account/verify_credentials" + ext;
                    request.Method = WebMethod.Get;
                    break;
                // Login sends the user name as u and flag 1. The s signature covers name plus
                // password plus the shared key. The password itself goes as p, RSA-encrypted with
                // the key pair in ServiceData and Base64-encoded. An absent argument or empty user
                // name is reported with 021 before anything is built.
                case NetDefine.ServiceType.INN_LOGIN:
                    request.Method = WebMethod.Post;
                    request.Path = "/account/login";
                    var loginArg = data as NetDefine.InnerLogin;
                    if (loginArg == null || string.IsNullOrEmpty(loginArg._userName))
                    {
                        reportError("message is null or _userName is null");
                        return null;
                    }
                    // The password must be non-null: it feeds both the signature and the UTF-8
                    // bytes encrypted below.
                    request.AddParameter("s", GetSValue(loginArg._userName + loginArg._passWord + ServiceData.MD5Key));
                    request.AddParameter("u", loginArg._userName);
                    request.AddParameter("flag", "1");
                    byte[] passwordBytes = Encoding.UTF8.GetBytes(loginArg._passWord);
                    byte[] encryptedPassword = BaseTool.RSAEncrypt(passwordBytes, ServiceData.RsaN, ServiceData.RsaE, false);
                    string passwordParam = Convert.ToBase64String(encryptedPassword);
                    request.AddParameter("p", passwordParam);
                    if (!string.IsNullOrEmpty(loginArg.CptCode) && !string.IsNullOrEmpty(loginArg.Cpt))
                    {
                        request.AddParameter("cpt", loginArg.Cpt);
                        request.AddParameter("code", loginArg.CptCode);
                        if (!string.IsNullOrEmpty(loginArg.CptEntry))
                            request.AddParameter("entry", loginArg.CptEntry);
                    }
                    break;
                case NetDefine.ServiceType.GET_VERSION:
                    request.Method = WebMethod.Get;
                    request.Path = "/client/version";
                    // manual=1 is sent on every version check.
                    request.AddParameter("manual", "1");
                    break;
                case NetDefine.ServiceType.UPLOAD_INFO:
                    var uploadInfoArg = data as NetDefine.UploadInfoArg;
                    request.Method = WebMethod.Post;
                    request.Path = "/client/addlog";
                    // Shares the addlog path with DEAL_LOG; act=minfo selects device info
                    // reporting here, while DEAL_LOG sends act=install.
                    request.AddParameter("act", "minfo");
                    request.AddParameter("agency", uploadInfoArg.Agency);
                    if (!string.IsNullOrEmpty(uploadInfoArg.Os))
                        request.AddParameter("os", uploadInfoArg.Os);
                    if (!string.IsNullOrEmpty(uploadInfoArg.MobileType))
                        request.AddParameter("mobile_type", uploadInfoArg.MobileType);
                    break;
                case NetDefine.ServiceType.DEAL_LOG:
                    var installArg = data as NetDefine.StatisticInstallArg;
                    request.Method = WebMethod.Get;
                    request.Path = "/client/addlog";
                    request.AddParameter("act", "install");
                    request.AddParameter("imei", DeviceMd5UniqueId);
                    request.AddParameter("mobile_type", MobileType);
                    // NEW unless the argument marks an override install, which is sent as COVER.
                    string installType = "NEW";
                    if (installArg.installType == NetDefine.StatisticInstallArg.InstallType.OverrideInstall)
                        installType = "COVER";
                    request.AddParameter("type", installType);
                    break;
                case NetDefine.ServiceType.SERVER_SHARE:
                    request.Method = WebMethod.Get;
                    request.Path = "/client/event";
                    break;
                case NetDefine.ServiceType.MODIFY_USERINFO:
                    request.Method = WebMethod.Post;
                    request.Path = "/users/update";
                    var modifyUser = data as NetDefine.ModifyUser;
                    // Profile edits go as form fields in the POST body; lang is the one value sent
                    // as an ordinary parameter.
                    if (modifyUser._nick.Length > 0)
                        request.AddField("screen_name", modifyUser._nick);
                    // Tested for null instead of length, so an empty description is still sent and
                    // can clear the existing one.
                    if (modifyUser._intro != null)
                        request.AddField("description", modifyUser._intro);
                    if (modifyUser._gender.Length > 0)
                        request.AddField("gender", modifyUser._gender);
                    if (modifyUser._realname.Length > 0)
                        request.AddField("real_name", modifyUser._realname);
                    if (modifyUser._province.Length > 0)
                        request.AddField("province", modifyUser._province);
                    if (modifyUser._city.Length > 0)
                        request.AddField("city", modifyUser._city);
                    if (modifyUser._email.Length > 0)
                        request.AddField("email", modifyUser._email);
                    if (modifyUser._qq.Length > 0)
                        request.AddField("qq", modifyUser._qq);
                    if (modifyUser._msn.Length > 0)
                        request.AddField("msn", modifyUser._msn);
                    if (modifyUser._blog.Length > 0)
                        request.AddField("url", modifyUser._blog);
                    if (modifyUser._birth.Length > 0)
                        request.AddField("birthday", modifyUser._birth);
                    if (!string.IsNullOrEmpty(modifyUser._lang))
                        request.AddParameter("lang", modifyUser._lang);
                    // A portrait path is checked against isolated storage first; a missing file or
                    // a path ending ".png" cancels the whole update with 021, otherwise it is
                    // attached as image/jpeg.
                    if (modifyUser._portraitPath.Length > 0)
                    {
                        using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                        {
                            if (!store.FileExists(modifyUser._portraitPath))
                            {
                                reportError("_portraitPath not exist.");
                                return null;
                            }
                            string portraitExtension = Path.GetExtension(modifyUser._portraitPath);
                            string portraitFileName = Path.GetFileName(modifyUser._portraitPath);
                            if (".png" == portraitExtension)
                            {
                                reportError("image type not support png.");
                                return null;
                            }
                            request.AddFile("portrait", portraitFileName, modifyUser._portraitPath, "image/jpeg");
                        }
                    }
                    break;
                case NetDefine.ServiceType.GET_USER_GROUP:
                    request.Method = WebMethod.Get;
                    request.Path = "/groups/listed";
                    var listedGroupAct = data as NetDefine.GroupAct;
                    if (listedGroupAct == null)
                    {
                        reportError("param data type error.");
                        return null;
                    }
                    string ownerUid = DataMgr.Instance.CurrentUserID;
                    string ownerGsid = DataMgr.Instance.CurrentGSID;
                    // The group lookup always uses the current session gsid and user id as owner,
                    // in addition to the common parameters added earlier.
                    request.AddParameter("gsid", ownerGsid);
                    request.AddParameter("owner_uid", ownerUid);
                    request.AddParameter("uids", listedGroupAct.userId);
                    break;
                case NetDefine.ServiceType.ADD_USER_GROUP:
                    request.Method = WebMethod.Get;
                    request.Path = "/groups/members_add";
                    var addGroupAct = data as NetDefine.GroupAct;
                    request.AddParameter("uid", addGroupAct.userId);
                    request.AddParameter("list_id", addGroupAct.groupid);
                    break;
                case NetDefine.ServiceType.REMOVE_USER_GROUP:
                    request.Method = WebMethod.Get;
                    request.Path = "/groups/members_destroy";
                    var removeGroupAct = data as NetDefine.GroupAct;
                    request.AddParameter("uid", removeGroupAct.userId);
                    request.AddParameter("list_id", removeGroupAct.groupid);
                    break;
                case NetDefine.ServiceType.FAMOUS_POPULACE_LIST:
                    request.Method = WebMethod.Get;
                    request.Path = "/ranks/hot_list";
                    var listCmd = data as NetDefine.ListCmd;
                    request.AddParameter("depart", listCmd._depart);
                    request.AddParameter("class", listCmd._class);
                    if (!string.IsNullOrEmpty(listCmd._page))
                        request.AddParameter("page", listCmd._page);
                    if (!string.IsNullOrEmpty(listCmd._pagesize))
                        request.AddParameter("pagesize", listCmd._pagesize);
                    break;
                case NetDefine.ServiceType.GET_SEARCH_ICON:
                    request.Method = WebMethod.Get;
                    request.Path = "/client/squared";
                    break;
                case NetDefine.ServiceType.MSG_BY_SINCEID:
                    request.Method = WebMethod.Get;
                    request.Path = "/direct_messages/conversation";
                    var conversationMsg = data as NetDefine.NormalMessages;
                    if (!string.IsNullOrEmpty(conversationMsg._sinceID))
                        request.AddParameter("since_id", conversationMsg._sinceID);
                    if (!string.IsNullOrEmpty(conversationMsg._maxID))
                        request.AddParameter("max_id", conversationMsg._maxID);
                    request.AddParameter("count", conversationMsg._count.ToString());
                    request.AddParameter("uid", conversationMsg._id);
                    // attachinfo=1 is sent on every conversation request.
                    request.AddParameter("attachinfo", "1");
                    break;
                case NetDefine.ServiceType.SEND_MESSAGE:
                    request.Method = WebMethod.Post;
                    var sendMsg = data as NetDefine.SendMsg;
                    // An argument of the wrong type returns null without reportError, so no
                    // callback fires for this request.
                    if (sendMsg == null)
                        return null;
                    string senderUid = DataMgr.Instance.CurrentUserID;
                    string senderGsid = DataMgr.Instance.CurrentGSID;
                    // c, s and gsid are written into the path's query string for this type;
                    // because the path then contains '?', the inner-band suffix below is joined
                    // with '&'.
                    request.Path = string.Format("/direct_messages/create?c={0}&s={1}&gsid={2}&attachinfo=1",
                        ServiceData.ClientName, GetSValue(senderUid + ServiceData.MD5Key), senderGsid);
                    if (!string.IsNullOrEmpty(sendMsg.uid))
                        request.AddParameter("uid", sendMsg.uid);
                    if (!string.IsNullOrEmpty(sendMsg.screenName))
                        request.AddParameter("screen_name", sendMsg.screenName);
                    if (!string.IsNullOrEmpty(sendMsg._content))
                        request.AddParameter("text", sendMsg._content);
                    if (!string.IsNullOrEmpty(sendMsg._fid))
                        request.AddParameter("fids", sendMsg._fid);
                    if (!string.IsNullOrEmpty(sendMsg.CptCode) && !string.IsNullOrEmpty(sendMsg.Cpt))
                    {
                        request.AddParameter("cpt", sendMsg.Cpt);
                        request.AddParameter("code", sendMsg.CptCode);
                        if (!string.IsNullOrEmpty(sendMsg.CptEntry))
                            request.AddParameter("entry", sendMsg.CptEntry);
                    }
                    break;
                case NetDefine.ServiceType.DElETE_CONTACT_MESSAGE:
                    request.Method = WebMethod.Get;
                    request.Path = "/direct_messages/destroy_batch";
                    var contactDealId = data as NetDefine.DealID;
                    request.AddParameter("uid", contactDealId._uid);
                    break;
                case NetDefine.ServiceType.DELETE_SINGLE_MESSAGE:
                    request.Method = WebMethod.Get;
                    request.Path = "/direct_messages/destroy";
                    var messageDealId = data as NetDefine.DealID;
                    request.AddParameter("id", messageDealId._msgId);
                    break;
                case NetDefine.ServiceType.UPLOAD_MESSAGE:
                    var uploadMessage = data as NetDefine.UploadMessage;
                    request.Method = WebMethod.Post;
                    request.Path = "/statuses/update";
                    string messageGsid = uploadMessage.Gsid;
                    string messageUid = uploadMessage.userID;
                    // Either missing value makes both fall back to the current session, so an
                    // account's uid is never paired with another account's gsid.
                    if (string.IsNullOrEmpty(messageGsid) || string.IsNullOrEmpty(messageUid))
                    {
                        messageGsid = DataMgr.Instance.CurrentGSID;
                        messageUid = DataMgr.Instance.CurrentUserID;
                    }
                    // The signature and gsid go as form fields in the POST body, alongside the
                    // status text and optional location data.
                    string messageSValue = GetSValue(messageUid + ServiceData.MD5Key);
                    request.AddField("s", messageSValue);
                    request.AddField("gsid", messageGsid);
                    // A place id adds offset=1 together with poiid.
                    if (!string.IsNullOrEmpty(uploadMessage._poiID))
                    {
                        request.AddField("poiid", uploadMessage._poiID);
                        request.AddField("offset", "1");
                    }
                    if (!string.IsNullOrEmpty(uploadMessage._poiTitle))
                        request.AddField("poititle", uploadMessage._poiTitle);
                    // visible=1 is sent only when the argument's IsVisible is false.
                    if (!uploadMessage.IsVisible)
                        request.AddField("visible", "1");
                    if (uploadMessage._status.Length > 0)
                        request.AddField("status", uploadMessage._status);
                    if (uploadMessage._ReplyId.Length > 0)
                        request.AddField("in_reply_to_status_id", uploadMessage._ReplyId);
                    if (uploadMessage._lat.Length > 0)
                        request.AddField("lat", uploadMessage._lat);
                    if (uploadMessage._long.Length > 0)
                        request.AddField("long", uploadMessage._long);
                    if (uploadMessage._annotations.Length > 0)
                        request.AddField("annotations", uploadMessage._annotations);
                    if (!string.IsNullOrEmpty(uploadMessage.CptCode) && !string.IsNullOrEmpty(uploadMessage.Cpt))
                    {
                        request.AddField("cpt", uploadMessage.Cpt);
                        request.AddField("code", uploadMessage.CptCode);
                        // The captcha entry goes as a parameter while cpt and code go as form
                        // fields.
                        if (!string.IsNullOrEmpty(uploadMessage.CptEntry))
                            request.AddParameter("entry", uploadMessage.CptEntry);
                    }
                    break;
                case NetDefine.ServiceType.UPLOAD_MESSAGE_PIC:
                    var uploadPic = data as NetDefine.UploadPic;
                    request.Method = WebMethod.Post;
                    request.Path = "/statuses/upload";
                    string picGsid = uploadPic.Gsid;
                    string picUid = uploadPic.userID;
                    if (string.IsNullOrEmpty(picGsid) || string.IsNullOrEmpty(picUid))
                    {
                        picGsid = DataMgr.Instance.CurrentGSID;
                        picUid = DataMgr.Instance.CurrentUserID;
                    }
                    request.AddField("s", GetSValue(picUid + ServiceData.MD5Key));
                    request.AddField("gsid", picGsid);
                    request.AddField("status", uploadPic._messageText);
                    if (!uploadPic.IsVisible)
                        request.AddField("visible", "1");
                    if (uploadPic._lat.Length > 0)
                        request.AddField("lat", uploadPic._lat);
                    if (uploadPic._long.Length > 0)
                        request.AddField("long", uploadPic._long);
                    if (!string.IsNullOrEmpty(uploadPic._poiID))
                    {
                        request.AddField("poiid", uploadPic._poiID);
                        request.AddField("offset", "1");
                    }
                    if (!string.IsNullOrEmpty(uploadPic._poiTitle))
                        request.AddField("poititle", uploadPic._poiTitle);
                    // Checked after the text fields are added; an empty path still abandons the
                    // whole request with 021.
                    if (uploadPic._picPath.Length == 0)
                    {
                        reportError("_picPath is null.");
                        return null;
                    }
                    string picExtension = Path.GetExtension(uploadPic._picPath);
                    string picFileName = Path.GetFileName(uploadPic._picPath);
                    if ("png" == picExtension)
                        request.AddFile("pic", picFileName, uploadPic._picPath, "image/png");
                    else
                        request.AddFile("pic", picFileName, uploadPic._picPath, "image/jpeg");
                    if (!string.IsNullOrEmpty(uploadPic.CptCode) && !string.IsNullOrEmpty(uploadPic.Cpt))
                    {
                        request.AddField("cpt", uploadPic.Cpt);
                        request.AddField("code", uploadPic.CptCode);
                        if (!string.IsNullOrEmpty(uploadPic.CptEntry))
                            request.AddParameter("entry", uploadPic.CptEntry);
                    }
                    break;
                case NetDefine.ServiceType.GET_MAP_IMAGE:
                    var mapImage = data as NetDefine.GetMapImage;
                    // Map options are sent only when non-empty; each field must be non-null since
                    // .Length is read.
                    request.Path = "/location/base/get_map_image" + ext;
                    request.Method = WebMethod.Get;
                    if (mapImage._centerCoordinates.Length > 0)
                        request.AddParameter("center_coordinates", mapImage._centerCoordinates);
                    if (mapImage._city.Length > 0)
                        request.AddParameter("city", mapImage._city);
                    if (mapImage._coordinates.Length > 0)
                        request.AddParameter("coordinates", mapImage._coordinates);
                    if (mapImage._font.Length > 0)
                        request.AddParameter("font", mapImage._font);
                    if (mapImage._icons.Length > 0)
                        request.AddParameter("icons", mapImage._icons);
                    if (mapImage._imgFormat.Length > 0)
                        request.AddParameter("img_format", mapImage._imgFormat);
                    if (mapImage._lines.Length > 0)
                        request.AddParameter("lines", mapImage._lines);
                    if (mapImage._names.Length > 0)
                        request.AddParameter("names", mapImage._names);
                    if (mapImage._px.Length > 0)
                        request.AddParameter("px", mapImage._px);
                    if (mapImage._py.Length > 0)
                        request.AddParameter("py", mapImage._py);
                    if (mapImage._scale.Length > 0)
                        request.AddParameter("scale", mapImage._scale);
                    if (mapImage._size.Length > 0)
                        request.AddParameter("size", mapImage._size);
                    if (mapImage._traffic.Length > 0)
                        request.AddParameter("traffic", mapImage._traffic);
                    if (mapImage._zoom.Length > 0)
                        request.AddParameter("zoom", mapImage._zoom);
                    if (mapImage._polygons.Length > 0)
                        request.AddParameter("polygons", mapImage._polygons);
                    break;
                case NetDefine.ServiceType.FRIENDS_TIMELINE:
                    var friendsTimelineMsg = data as NetDefine.NormalMessages;
                    request.Path = "/statuses/friends_timeline";
                    request.Method = WebMethod.Get;
                    if (!string.IsNullOrEmpty(friendsTimelineMsg._sinceID))
                        request.AddParameter("since_id", friendsTimelineMsg._sinceID);
                    if (!string.IsNullOrEmpty(friendsTimelineMsg._maxID))
                        request.AddParameter("max_id", friendsTimelineMsg._maxID);
                    if (!string.IsNullOrEmpty(friendsTimelineMsg._count))
                        request.AddParameter("count", friendsTimelineMsg._count);
                    if (!string.IsNullOrEmpty(friendsTimelineMsg._page))
                        request.AddParameter("page", friendsTimelineMsg._page);
                    // base_app and feature are checked by .Length, so unlike since_id and the
                    // others above they must be non-null.
                    if (friendsTimelineMsg._baseApp.Length > 0)
                        request.AddParameter("base_app", friendsTimelineMsg._baseApp);
                    if (friendsTimelineMsg._feature.Length > 0)
                        request.AddParameter("feature", friendsTimelineMsg._feature);
                    break;
                case NetDefine.ServiceType.USER_TIMELINE:
                    var userTimelineMsg = data as NetDefine.NormalMessages;
                    request.Path = "/statuses/user_timeline";
                    request.Method = WebMethod.Get;
                    if (userTimelineMsg._id.Length > 0)
                        request.AddParameter("uid", userTimelineMsg._id);
                    if (userTimelineMsg._screenName.Length > 0)
                        request.AddParameter("screen_name", userTimelineMsg._screenName);
                    if (userTimelineMsg._sinceID.Length > 0)
                        request.AddParameter("since_id", userTimelineMsg._sinceID);
                    if (userTimelineMsg._maxID.Length > 0)
                        request.AddParameter("max_id", userTimelineMsg._maxID);
                    if (userTimelineMsg._count.Length > 0)
                        request.AddParameter("count", userTimelineMsg._count);
                    if (userTimelineMsg._page.Length > 0)
                        request.AddParameter("page", userTimelineMsg._page);
                    if (userTimelineMsg._baseApp.Length > 0)
                        request.AddParameter("base_app", userTimelineMsg._baseApp);
                    if (userTimelineMsg._feature.Length > 0)
                        request.AddParameter("feature", userTimelineMsg._feature);
                    if (userTimelineMsg._filter.Length > 0)
                        request.AddParameter("filter", userTimelineMsg._filter);
                    break;
                case NetDefine.ServiceType.MENTIONS:
                    var mentionsMsg = data as NetDefine.NormalMessages;
                    request.Path = "/statuses/mentions";
                    request.Method = WebMethod.Get;
                    if (mentionsMsg._sinceID.Length > 0)
                        request.AddParameter("since_id", mentionsMsg._sinceID);
                    if (mentionsMsg._maxID.Length > 0)
                        request.AddParameter("max_id", mentionsMsg._maxID);
                    if (mentionsMsg._count.Length > 0)
                        request.AddParameter("count", mentionsMsg._count);
                    if (mentionsMsg._page.Length > 0)
                        request.AddParameter("page", mentionsMsg._page);
                    break;
                case NetDefine.ServiceType.COMMENT_MESSAGE:
                    var commentArg = data as NetDefine.Reply_Comment;
                    request.Path = "/comments/create";
                    request.Method = WebMethod.Post;
                    request.AddParameter("s", GetSValue(commentArg.userID + ServiceData.MD5Key));
                    request.AddParameter("gsid", commentArg.Gsid);
                    if (commentArg._blogID.Length > 0)
                        request.AddParameter("id", commentArg._blogID);
                    if (commentArg._commentText.Length > 0)
                        request.AddParameter("comment", commentArg._commentText);
                    if (commentArg._cid != null && commentArg._cid.Length > 0)
                        request.AddParameter("cid", commentArg._cid);
                    if (commentArg._withoutMention.Length > 0)
                        request.AddParameter("without_mention", commentArg._withoutMention);
                    // comment_ori and rt are always sent, as "1" or "0" from the two booleans.
                    if (commentArg._ifToOrg)
                        request.AddParameter("comment_ori", "1");
                    else
                        request.AddParameter("comment_ori", "0");
                    if (commentArg._ifRepost)
                        request.AddParameter("rt", "1");
                    else
                        request.AddParameter("rt", "0");
                    if (!string.IsNullOrEmpty(commentArg.CptCode) && !string.IsNullOrEmpty(commentArg.Cpt))
                    {
                        request.AddParameter("cpt", commentArg.Cpt);
                        request.AddParameter("code", commentArg.CptCode);
                        if (!string.IsNullOrEmpty(commentArg.CptEntry))
                            request.AddParameter("entry", commentArg.CptEntry);
                    }
                    break;
                case NetDefine.ServiceType.REPLY_COMMENT:
                    var replyArg = data as NetDefine.Reply_Comment;
                    request.Path = "/comments/reply";
                    request.Method = WebMethod.Post;
                    request.AddParameter("s", GetSValue(replyArg.userID + ServiceData.MD5Key));
                    request.AddParameter("gsid", replyArg.Gsid);
                    if (replyArg._blogID.Length > 0)
                        request.AddParameter("id", replyArg._blogID);
                    if (replyArg._commentText.Length > 0)
                        request.AddParameter("comment", replyArg._commentText);
                    if (replyArg._cid.Length > 0)
                        request.AddParameter("cid", replyArg._cid);
                    if (replyArg._withoutMention.Length > 0)
                        request.AddParameter("without_mention", replyArg._withoutMention);
                    if (replyArg._ifToOrg)
                        request.AddParameter("comment_ori", "1");
                    else
                        request.AddParameter("comment_ori", "0");
                    if (replyArg._ifRepost)
                        request.AddParameter("rt", "1");
                    else
                        request.AddParameter("rt", "0");
                    request.AddParameter("without_mention", "1");
                    if (!string.IsNullOrEmpty(replyArg.CptCode) && !string.IsNullOrEmpty(replyArg.Cpt))
                    {
                        request.AddParameter("cpt", replyArg.Cpt);
                        request.AddParameter("code", replyArg.CptCode);
                        if (!string.IsNullOrEmpty(replyArg.CptEntry))
                            request.AddParameter("entry", replyArg.CptEntry);
                    }
                    break;
                case NetDefine.ServiceType.COMMENTS_TIMELINE:
                    var commentsTimelineMsg = data as NetDefine.NormalMessages;
                    request.Path = "/comments/comments_timeline" + ext;
                    request.Method = WebMethod.Get;
                    if (commentsTimelineMsg._sinceID.Length > 0)
                        request.AddParameter("since_id", commentsTimelineMsg._sinceID);
                    if (commentsTimelineMsg._maxID.Length > 0)
                        request.AddParameter("max_id", commentsTimelineMsg._maxID);
                    if (commentsTimelineMsg._count.Length > 0)
                        request.AddParameter("count", commentsTimelineMsg._count);
                    if (commentsTimelineMsg._page.Length > 0)
                        request.AddParameter("page", commentsTimelineMsg._page);
                    break;
                case NetDefine.ServiceType.COMMENTS_BYME:
                    var commentsByMeMsg = data as NetDefine.NormalMessages;
                    request.Path = "/comments/by_me";
                    request.Method = WebMethod.Get;
                    if (commentsByMeMsg._sinceID.Length > 0)
                        request.AddParameter("since_id", commentsByMeMsg._sinceID);
                    if (commentsByMeMsg._maxID.Length > 0)
                        request.AddParameter("max_id", commentsByMeMsg._maxID);
                    if (commentsByMeMsg._count.Length > 0)
                        request.AddParameter("count", commentsByMeMsg._count);
                    if (commentsByMeMsg._page.Length > 0)
                        request.AddParameter("page", commentsByMeMsg._page);
                    break;
                case NetDefine.ServiceType.COMMENTS_MENTION:
                    var mentionCommentArg = data as NetDefine.MentionCommentArg;
                    request.Path = "/comments/mentions";
                    request.Method = WebMethod.Get;
                    if (!string.IsNullOrEmpty(mentionCommentArg.SinceId))
                        request.AddParameter("since_id", mentionCommentArg.SinceId);
                    if (!string.IsNullOrEmpty(mentionCommentArg.MaxId))
                        request.AddParameter("max_id", mentionCommentArg.MaxId);
                    // Page and count are sent only when positive; both filter values are always
                    // sent.
                    if (mentionCommentArg.Page > 0)
                        request.AddParameter("page", mentionCommentArg.Page.ToString());
                    if (mentionCommentArg.Count > 0)
                        request.AddParameter("count", mentionCommentArg.Count.ToString());
                    request.AddParameter("filter_by_author", mentionCommentArg.FilterByAuthor.ToString());
                    request.AddParameter("filter_by_source", mentionCommentArg.FilterBySource.ToString());
                    break;
                case NetDefine.ServiceType.COMMENTS_TOME:
                    var commentsToMeMsg = data as NetDefine.NormalMessages;
                    request.Path = "/comments/to_me";
                    request.Method = WebMethod.Get;
                    if (commentsToMeMsg._sinceID.Length > 0)
                        request.AddParameter("since_id", commentsToMeMsg._sinceID);
                    if (commentsToMeMsg._maxID.Length > 0)
                        request.AddParameter("max_id", commentsToMeMsg._maxID);
                    if (commentsToMeMsg._count.Length > 0)
                        request.AddParameter("count", commentsToMeMsg._count);
                    if (commentsToMeMsg._page.Length > 0)
                        request.AddParameter("page", commentsToMeMsg._page);
                    break;
                case NetDefine.ServiceType.REPOST_TIMELINE:
                case NetDefine.ServiceType.REPOST_ORG_TIMELINE:
                    var repostTimelineMsg = data as NetDefine.NormalMessages;
                    request.Path = "/statuses/repost_timeline";
                    request.Method = WebMethod.Get;
                    if (repostTimelineMsg._id.Length > 0)
                        request.AddParameter("id", repostTimelineMsg._id);
                    if (repostTimelineMsg._sinceID.Length > 0)
                        request.AddParameter("since_id", repostTimelineMsg._sinceID);
                    if (repostTimelineMsg._maxID.Length > 0)
                        request.AddParameter("max_id", repostTimelineMsg._maxID);
                    if (repostTimelineMsg._count.Length > 0)
                        request.AddParameter("count", repostTimelineMsg._count);
                    break;
                case NetDefine.ServiceType.COMMENTS_BYID:
                case NetDefine.ServiceType.COMMENTS_BYID_ORG:
                    var commentsByIdMsg = data as NetDefine.NormalMessages;
                    request.Path = "/comments/show";
                    request.Method = WebMethod.Get;
                    if (commentsByIdMsg._id.Length > 0)
                        request.AddParameter("id", commentsByIdMsg._id);
                    if (commentsByIdMsg._sinceID.Length > 0)
                        request.AddParameter("since_id", commentsByIdMsg._sinceID);
                    if (commentsByIdMsg._maxID.Length > 0)
                        request.AddParameter("max_id", commentsByIdMsg._maxID);
                    if (commentsByIdMsg._count.Length > 0)
                        request.AddParameter("count", commentsByIdMsg._count);
                    break;
                case NetDefine.ServiceType.SEND_DIRECT_MESSAGE:
                    var directMessage = data as NetDefine.SendDirectMessage;
                    request.Path = "/direct_messages/new" + ext;
                    request.Method = WebMethod.Post;
                    if (directMessage._messageText.Length > 0)
                        request.AddParameter("text", directMessage._messageText);
                    if (directMessage._userId.Length > 0)
                        request.AddParameter("user_id", directMessage._userId);
                    if (directMessage._screenName.Length > 0)
                        request.AddParameter("screen_name", directMessage._screenName);
                    break;
                case NetDefine.ServiceType.DIRECT_MESSAGES:
                    var directMessagesMsg = data as NetDefine.NormalMessages;
                    request.Path = "/direct_messages" + ext;
                    request.Method = WebMethod.Get;
                    if (directMessagesMsg._sinceID.Length > 0)
                        request.AddParameter("since_id", directMessagesMsg._sinceID);
                    if (directMessagesMsg._maxID.Length > 0)
                        request.AddParameter("max_id", directMessagesMsg._maxID);
                    // page is sent only when count is empty; if both are set, only count goes out.
                    if (directMessagesMsg._count.Length > 0)
                        request.AddParameter("count", directMessagesMsg._count);
                    else if (directMessagesMsg._page.Length > 0)
                        request.AddParameter("page", directMessagesMsg._page);
                    break;
                case NetDefine.ServiceType.DIRECT_MESSAGES_SENT:
                    var sentMessagesMsg = data as NetDefine.NormalMessages;
                    request.Path = "/direct_messages/sent" + ext;
                    request.Method = WebMethod.Get;
                    if (sentMessagesMsg._sinceID.Length > 0)
                        request.AddParameter("since_id", sentMessagesMsg._sinceID);
                    if (sentMessagesMsg._maxID.Length > 0)
                        request.AddParameter("max_id", sentMessagesMsg._maxID);
                    if (sentMessagesMsg._count.Length > 0)
                        request.AddParameter("count", sentMessagesMsg._count);
                    if (sentMessagesMsg._page.Length > 0)
                        request.AddParameter("page", sentMessagesMsg._page);
                    break;
                case NetDefine.ServiceType.COMMENT_FOWARD_COUNT:
                    var countCmd = data as NetDefine.BatchCmd;
                    request.Path = "/statuses/count";
                    request.Method = WebMethod.Get;
                    // A null id array returns null without reportError, so no callback fires.
                    if (countCmd.idsArray == null)
                        return null;
                    string countIds = "";
                    // Joins the ids with commas and no trailing comma: ["1","2","3"] becomes
                    // "1,2,3".
                    for (int i = 0; i < countCmd.idsArray.Length; i++)
                    {
                        countIds += countCmd.idsArray[i];
                        if (i < countCmd.idsArray.Length - 1)
                            countIds += ",";
                    }
                    request.AddParameter("ids", countIds);
                    break;
                case NetDefine.ServiceType.BATCH_DELETE_DIRECT_MESSAGE:
                    var batchDeleteCmd = data as NetDefine.BatchCmd;
                    request.Path = "/direct_messages/destroy_batch";
                    request.Method = WebMethod.Post;
                    // A null array is reported with 021; the server-side limit on batch size is
                    // handled by GeniusRequest, which splits larger batches.
                    if (batchDeleteCmd.idsArray == null)
                    {
                        reportError("idsArray is null.");
                        return null;
                    }
                    string deleteIds = "";
                    for (int i = 0; i < batchDeleteCmd.idsArray.Length; i++)
                    {
                        deleteIds += batchDeleteCmd.idsArray[i];
                        if (i < batchDeleteCmd.idsArray.Length - 1)
                            deleteIds += ",";
                    }
                    request.AddParameter("ids", deleteIds);
                    break;
                case NetDefine.ServiceType.GET_USER_INFO:
                    var userInfoShip = data as NetDefine.FriendShip;
                    request.Path = "/users/show";
                    request.Method = WebMethod.Get;
                    if (userInfoShip._userId.Length > 0)
                        request.AddParameter("uid", userInfoShip._userId);
                    if (userInfoShip._screenName.Length > 0)
                        request.AddParameter("screen_name", userInfoShip._screenName);
                    break;
                case NetDefine.ServiceType.GET_FRIENDS:
                    var friendsMsg = data as NetDefine.NormalMessages;
                    request.Path = "/friendships/friends";
                    request.Method = WebMethod.Get;
                    if (friendsMsg._id.Length > 0)
                        request.AddParameter("uid", friendsMsg._id);
                    if (friendsMsg._screenName.Length > 0)
                        request.AddParameter("screen_name", friendsMsg._screenName);
                    if (friendsMsg._cursor.Length > 0)
                        request.AddParameter("cursor", friendsMsg._cursor);
                    if (friendsMsg._count.Length > 0)
                        request.AddParameter("count", friendsMsg._count);
                    break;
                case NetDefine.ServiceType.GET_FANS:
                    var fansMsg = data as NetDefine.NormalMessages;
                    request.Path = "/friendships/followers";
                    request.Method = WebMethod.Get;
                    if (fansMsg._id.Length > 0)
                        request.AddParameter("uid", fansMsg._id);
                    if (fansMsg._screenName.Length > 0)
                        request.AddParameter("screen_name", fansMsg._screenName);
                    if (fansMsg._cursor.Length > 0)
                        request.AddParameter("cursor", fansMsg._cursor);
                    if (fansMsg._count.Length > 0)
                        request.AddParameter("count", fansMsg._count);
                    break;
                case NetDefine.ServiceType.GET_FAVORITES:
                    var favoritesMsg = data as NetDefine.NormalMessages;
                    request.Path = "/favorites";
                    request.Method = WebMethod.Get;
                    if (favoritesMsg._page.Length > 0)
                        request.AddParameter("page", favoritesMsg._page);
                    // Falls back to a count of 20 when the argument has none.
                    request.AddParameter("count", string.IsNullOrEmpty(favoritesMsg._count) ? "20" : favoritesMsg._count);
                    break;
                case NetDefine.ServiceType.ADD_FAVORITE:
                    var addFavoriteId = data as NetDefine.BlogID;
                    request.Path = "/favorites/create";
                    request.Method = WebMethod.Post;
                    if (addFavoriteId._blogID.Length > 0)
                        request.AddParameter("id", addFavoriteId._blogID);
                    break;
                case NetDefine.ServiceType.CANCLE_FAVORITE:
                    var cancelFavoriteId = data as NetDefine.BlogID;
                    if (cancelFavoriteId._blogID.Length < 0)
                    {
                        reportError("_blogID length is zero.");
                        return null;
                    }
                    request.Path = "/favorites/destroy";
                    request.Parameters.Add("id", cancelFavoriteId._blogID);
                    request.Method = WebMethod.Post;
                    break;
                case NetDefine.ServiceType.GET_UNREAD_MESSAGE:
                    var unreadArg = data as NetDefine.GetUnreadMessage;
                    request.Path = "/remind/unread_count";
                    request.Method = WebMethod.Get;
                    request.AddParameter("s", GetSValue(unreadArg.Uid + ServiceData.MD5Key));
                    request.AddParameter("gsid", unreadArg.Gsid);
                    break;
                case NetDefine.ServiceType.RESET_COUNT:
                    var resetCount = data as NetDefine.ResetCount;
                    request.Path = "/remind/set_count";
                    request.Method = WebMethod.Get;
                    if (resetCount._type.Length > 0)
                        request.AddParameter("type", resetCount._type);
                    // Always resets the chosen counter to 0.
                    request.AddParameter("value", "0");
                    break;
                case NetDefine.ServiceType.REPOST_MESSAGE:
                    var repostMessage = data as NetDefine.RepostMessage;
                    request.Path = "/statuses/repost";
                    request.Method = WebMethod.Post;
                    request.AddParameter("s", GetSValue(repostMessage.userID + ServiceData.MD5Key));
                    request.AddParameter("gsid", repostMessage.Gsid);
                    if (repostMessage._blogID.Length > 0)
                        request.AddParameter("id", repostMessage._blogID);
                    if (repostMessage._messageText.Length > 0)
                        request.AddParameter("status", repostMessage._messageText);
                    if (repostMessage._isComment.Length > 0)
                        request.AddParameter("is_comment", repostMessage._isComment);
                    if (!string.IsNullOrEmpty(repostMessage.CptCode) && !string.IsNullOrEmpty(repostMessage.Cpt))
                    {
                        request.AddParameter("cpt", repostMessage.Cpt);
                        request.AddParameter("code", repostMessage.CptCode);
                        if (!string.IsNullOrEmpty(repostMessage.CptEntry))
                            request.AddParameter("entry", repostMessage.CptEntry);
                    }
                    break;
                case NetDefine.ServiceType.REPOST_BY_ME:
                    var repostByMeMsg = data as NetDefine.NormalMessages;
                    request.Path = "/statuses/repost_by_me";
                    request.Method = WebMethod.Get;
                    if (repostByMeMsg._sinceID.Length > 0)
                        request.AddParameter("since_id", repostByMeMsg._sinceID);
                    if (repostByMeMsg._maxID.Length > 0)
                        request.AddParameter("max_id", repostByMeMsg._maxID);
                    if (repostByMeMsg._count.Length > 0)
                        request.AddParameter("count", repostByMeMsg._count);
                    if (repostByMeMsg._page.Length > 0)
                        request.AddParameter("page", repostByMeMsg._page);
                    break;
                case NetDefine.ServiceType.FRIENDSHIP_CREATE:
                    var createShip = data as NetDefine.FriendShip;
                    request.Path = "/friendships/create";
                    request.Method = WebMethod.Post;
                    if (createShip._userId.Length > 0)
                        request.AddParameter("uid", createShip._userId);
                    if (createShip._screenName.Length > 0)
                        request.AddParameter("screen_name", createShip._screenName);
                    if (!string.IsNullOrEmpty(createShip.CptCode) && !string.IsNullOrEmpty(createShip.Cpt))
                    {
                        request.AddParameter("cpt", createShip.Cpt);
                        request.AddParameter("code", createShip.CptCode);
                    }
                    break;
                case NetDefine.ServiceType.FRIENDSHIP_DESDROY:
                    var destroyShip = data as NetDefine.FriendShip;
                    request.Path = "/friendships/destroy";
                    request.Method = WebMethod.Post;
                    if (destroyShip._userId.Length > 0)
                        request.AddParameter("uid", destroyShip._userId);
                    if (destroyShip._screenName.Length > 0)
                        request.AddParameter("screen_name", destroyShip._screenName);
                    break;
                case NetDefine.ServiceType.DESTORY_FANS:
                    var destroyFansShip = data as NetDefine.FriendShip;
                    request.Path = "/friendships/followers_destroy";
                    request.Method = WebMethod.Get;
                    if (destroyFansShip._userId.Length > 0)
                        request.AddParameter("uid", destroyFansShip._userId);
                    if (destroyFansShip._screenName.Length > 0)
                        request.AddParameter("screen_name", destroyFansShip._screenName);
                    break;
                case NetDefine.ServiceType.ADD_TO_BLACKLIST:
                    var blockShip = data as NetDefine.FriendShip;
                    request.Path = "/blocks/create";
                    request.Method = WebMethod.Get;
                    if (blockShip._userId.Length > 0)
                        request.AddParameter("uid", blockShip._userId);
                    if (blockShip._screenName.Length > 0)
                        request.AddParameter("screen_name", blockShip._screenName);
                    break;
                case NetDefine.ServiceType.REMOVE_FROM_BLACKLIST:
                    var unblockShip = data as NetDefine.FriendShip;
                    request.Path = "/blocks/destroy";
                    request.Method = WebMethod.Get;
                    if (unblockShip._userId.Length > 0)
                        request.AddParameter("uid", unblockShip._userId);
                    if (unblockShip._screenName.Length > 0)
                        request.AddParameter("screen_name", unblockShip._screenName);
                    break;
                case NetDefine.ServiceType.GET_BLACKLIST:
                    var blacklistMsg = data as NetDefine.NormalMessages;
                    request.Path = "/blocks/blocking";
                    request.Method = WebMethod.Get;
                    if (!string.IsNullOrEmpty(blacklistMsg._page))
                        request.AddParameter("page", blacklistMsg._page);
                    if (!string.IsNullOrEmpty(blacklistMsg._count))
                        request.AddParameter("count", blacklistMsg._count);
                    break;
                case NetDefine.ServiceType.BLACKLIST_EXIST:
                    var blockExistShip = data as NetDefine.FriendShip;
                    request.Path = "/blocks/exists";
                    request.Method = WebMethod.Post;
                    if (blockExistShip._userId.Length > 0)
                        request.AddParameter("uid", blockExistShip._userId);
                    if (blockExistShip._screenName.Length > 0)
                        request.AddParameter("screen_name", blockExistShip._screenName);
                    break;
                case NetDefine.ServiceType.FRIENDSHIP_SHOWBATCH:
                    var batchShip = data as NetDefine.BatchFriendShip;
                    request.Path = "friendships/exists_batch";
                    request.Method = WebMethod.Get;
                    if (batchShip.Ids.Length > 0)
                        request.AddParameter("uids", batchShip.Ids);
                    break;
                case NetDefine.ServiceType.SEARCH_USER:
                    var searchUser = data as NetDefine.SearchUser;
                    request.Path = "/search/users";
                    request.Method = WebMethod.Get;
                    if (searchUser._keyWord.Length > 0)
                        request.AddParameter("q", searchUser._keyWord);
                    if (searchUser._sNick.Length > 0)
                        request.AddParameter("snick", searchUser._sNick);
                    if (searchUser._sDomain.Length > 0)
                        request.AddParameter("sdomain", searchUser._sDomain);
                    if (searchUser._sIntro.Length > 0)
                        request.AddParameter("sintro", searchUser._sIntro);
                    if (searchUser._province.Length > 0)
                        request.AddParameter("province", searchUser._province);
                    if (searchUser._city.Length > 0)
                        request.AddParameter("city", searchUser._city);
                    if (searchUser._gender.Length > 0)
                        request.AddParameter("gender", searchUser._gender);
                    if (searchUser._comorsch.Length > 0)
                        request.AddParameter("comorsch", searchUser._comorsch);
                    if (searchUser._sort.Length > 0)
                        request.AddParameter("sort", searchUser._sort);
                    if (searchUser._page.Length > 0)
                        request.AddParameter("page", searchUser._page);
                    if (searchUser._count.Length > 0)
                        request.AddParameter("count", searchUser._count);
                    if (searchUser._callBack.Length > 0)
                        request.AddParameter("callback", searchUser._callBack);
                    if (searchUser._base_app.Length > 0)
                        request.AddParameter("base_app", searchUser._base_app);
                    break;
                case NetDefine.ServiceType.AT_USERS:
                    var atUsers = data as NetDefine.AtUsers;
                    request.Path = "/search/at_users";
                    request.Method = WebMethod.Get;
                    if (atUsers._keyword.Length > 0)
                        request.AddParameter("q", atUsers._keyword);
                    if (atUsers._count.Length > 0)
                        request.AddParameter("count", atUsers._count);
                    if (atUsers._range.Length > 0)
                        request.AddParameter("range", atUsers._range);
                    if (atUsers._type.Length > 0)
                        request.AddParameter("type", atUsers._type);
                    break;
                case NetDefine.ServiceType.SEARCH__MESSAGE_STATUSES:
                    var searchMessage = data as NetDefine.SearchMessage;
                    request.Path = "/search/statuses";
                    request.Method = WebMethod.Get;
                    if (searchMessage._q.Length > 0)
                        request.AddParameter("q", searchMessage._q);
                    if (searchMessage._filter_ori.Length > 0)
                        request.AddParameter("filter_ori", searchMessage._filter_ori);
                    if (searchMessage._filter_pic.Length > 0)
                        request.AddParameter("filter_pic", searchMessage._filter_pic);
                    if (searchMessage._fuid.Length > 0)
                        request.AddParameter("fuid", searchMessage._fuid);
                    if (searchMessage._province.Length > 0)
                        request.AddParameter("province", searchMessage._province);
                    if (searchMessage._city.Length > 0)
                        request.AddParameter("city", searchMessage._city);
                    if (searchMessage._starttime.Length > 0)
                        request.AddParameter("starttime", searchMessage._starttime);
                    if (searchMessage._endtime.Length > 0)
                        request.AddParameter("endtime", searchMessage._endtime);
                    if (searchMessage._page.Length > 0)
                        request.AddParameter("page", searchMessage._page);
                    if (searchMessage._count.Length > 0)
                        request.AddParameter("count", searchMessage._count);
                    if (searchMessage._needcount.Length > 0)
                        request.AddParameter("needcount", searchMessage._needcount);
                    if (searchMessage._base_app.Length > 0)
                        request.AddParameter("base_app", searchMessage._base_app);
                    if (searchMessage._isTag > 0)
                        request.AddParameter("istag", searchMessage._isTag.ToString());
                    break;
                case NetDefine.ServiceType.GET_MESSAGE_BYID:
                    var showBlogId = data as NetDefine.BlogID;
                    if (showBlogId._blogID.Length == 0)
                    {
                        reportError("blogID length is zero.");
                        return null;
                    }
                    request.Path = "statuses/show";
                    request.Parameters.Add("id", showBlogId._blogID);
                    request.Method = WebMethod.Get;
                    break;
                case NetDefine.ServiceType.DELETE_BLOG:
                    var deleteBlogId = data as NetDefine.BlogID;
                    if (deleteBlogId._blogID.Length == 0)
                        return null;
                    request.Path = "/statuses/destroy";
                    request.Parameters.Add("id", deleteBlogId._blogID);
                    request.Method = WebMethod.Post;
                    break;
                case NetDefine.ServiceType.DELETE_COMMENT:
                    var deleteCommentId = data as NetDefine.BlogID;
                    if (deleteCommentId._blogID.Length == 0)
                        return null;
                    request.Parameters.Add("cid", deleteCommentId._blogID);
                    request.Path = "/comments/destroy";
                    request.Method = WebMethod.Post;
                    break;
                case NetDefine.ServiceType.MESSAGE_CONTACT_USERS:
                    var contactListArg = data as NetDefine.ContactListArg;
                    if (contactListArg == null)
                    {
                        reportError("param data type error.");
                        return null;
                    }
                    request.Path = "/direct_messages/user_list";
                    request.Method = WebMethod.Get;
                    // Cursor and page size are sent only when positive; the page size goes out
                    // under the name page.
                    if (contactListArg.Cursor > 0)
                        request.AddParameter("cursor", contactListArg.Cursor.ToString());
                    if (contactListArg.PageSize > 0)
                        request.AddParameter("page", contactListArg.PageSize.ToString());
                    break;
                case NetDefine.ServiceType.MESSAGES_WITH:
                    var messagesWithMsg = data as NetDefine.NormalMessages;
                    if (messagesWithMsg == null)
                    {
                        reportError("param data type error.");
                        return null;
                    }
                    request.Path = "/direct_messages/with" + ext;
                    request.Method = WebMethod.Get;
                    if (messagesWithMsg._sinceID.Length > 0)
                        request.AddParameter("since_id", messagesWithMsg._sinceID);
                    if (messagesWithMsg._maxID.Length > 0)
                        request.AddParameter("max_id", messagesWithMsg._maxID);
                    if (messagesWithMsg._count.Length > 0)
                        request.AddParameter("count", messagesWithMsg._count);
                    if (messagesWithMsg._id.Length > 0)
                        request.AddParameter("id", messagesWithMsg._id);
                    if (messagesWithMsg._page.Length > 0)
                        request.AddParameter("page", messagesWithMsg._page);
                    break;
                case NetDefine.ServiceType.INNERID_TO_OPEN:
                    var innerConvert = data as NetDefine.InnerConvert;
                    if (innerConvert.mid.Length < 0)
                    {
                        reportError("mid length is zero.");
                        return null;
                    }
                    request.Path = "/queryid" + ext;
                    request.Method = WebMethod.Get;
                    // Joined with commas, and is_batch is 1 only when more than one id is given.
                    string mids = "";
                    for (int i = 0; i < innerConvert.mid.Length; i++)
                    {
                        mids += innerConvert.mid[i];
                        if (i < innerConvert.mid.Length - 1)
                            mids += ",";
                    }
                    request.AddParameter("mid", mids);
                    request.AddParameter("type", innerConvert.type.ToString());
                    request.AddParameter("inbox", innerConvert.inbox.ToString());
                    // Sent as "1" or "0" from the boolean.
                    if (innerConvert.isBase62)
                        request.AddParameter("isBase62", "1");
                    else
                        request.AddParameter("isBase62", "0");
                    if (innerConvert.mid.Length > 1)
                        request.AddParameter("is_batch", "1");
                    else
                        request.AddParameter("is_batch", "0");
                    break;
                case NetDefine.ServiceType.FREE_LOOK_OPEN:
                    var publicTimelineParam = data as NetDefine.CoutParam;
                    request.Path = "/statuses/public_timeline";
                    request.Method = WebMethod.Get;
                    if (publicTimelineParam._count.Length > 0)
                        request.AddParameter("count", publicTimelineParam._count);
                    break;
                case NetDefine.ServiceType.DAILYHOT_REPOST_OPEN:
                    var dailyRepostParam = data as NetDefine.CoutParam;
                    request.Path = "/hot/repost_daily";
                    request.Method = WebMethod.Get;
                    if (dailyRepostParam._count.Length > 0)
                        request.AddParameter("count", dailyRepostParam._count);
                    if (dailyRepostParam._page.Length > 0)
                        request.AddParameter("page", dailyRepostParam._page);
                    break;
                case NetDefine.ServiceType.DAILYHOT_COMMENT_OPEN:
                    var dailyCommentParam = data as NetDefine.CoutParam;
                    request.Path = "/hot/comments_daily";
                    request.Method = WebMethod.Get;
                    if (dailyCommentParam._count.Length > 0)
                        request.AddParameter("count", dailyCommentParam._count);
                    break;
                case NetDefine.ServiceType.WEEKLYHOT_REPOST_OPEN:
                    var weeklyRepostParam = data as NetDefine.CoutParam;
                    request.Path = "/statuses/hot/repost_weekly";
                    request.Method = WebMethod.Get;
                    if (weeklyRepostParam._count.Length > 0)
                        request.AddParameter("count", weeklyRepostParam._count);
                    break;
                case NetDefine.ServiceType.WEEKLYHOT_COMMENT_OPEN:
                    var weeklyCommentParam = data as NetDefine.CoutParam;
                    request.Path = "/statuses/hot/comments_weekly";
                    request.Method = WebMethod.Get;
                    if (weeklyCommentParam._count.Length > 0)
                        request.AddParameter("count", weeklyCommentParam._count);
                    break;
                case NetDefine.ServiceType.HOURLYHOT_TRENDS_OPEN:
                    request.Path = "/trends/hourly";
                    request.Method = WebMethod.Get;
                    request.AddParameter("base_app", "0");
                    break;
                case NetDefine.ServiceType.DAILYHOT_TRENDS_OPEN:
                    request.Path = "/trends/daily" + ext;
                    request.Method = WebMethod.Get;
                    request.AddParameter("base_app", "0");
                    break;
                case NetDefine.ServiceType.WEEKLYHOT_TRENDS_OPEN:
                    request.Path = "/trends/weekly" + ext;
                    request.Method = WebMethod.Get;
                    request.AddParameter("base_app", "0");
                    break;
                case NetDefine.ServiceType.URL_L_TO_S:
                    var urlConvert = data as NetDefine.UrlConvert;
                    request.Path = "/short_url/shorten";
                    request.Method = WebMethod.Get;
                    // Needs at least one URL; the list is joined with ';', so ["a","b"] becomes
                    // "a;b".
                    string longUrls = urlConvert.longUrls[0];
                    for (int i = 1; i < urlConvert.longUrls.Length; i++)
                    {
                        longUrls = longUrls + ";" + urlConvert.longUrls[i];
                    }
                    request.AddParameter("url_long", longUrls);
                    break;
                case NetDefine.ServiceType.GROUP_LIST:
                    var groupListArg = data as NetDefine.GroupListArg;
                    request.Path = "/groups";
                    request.Method = WebMethod.Get;
                    if (!string.IsNullOrEmpty(groupListArg.Mode))
                        request.AddParameter("mode", groupListArg.Mode);
                    if (!string.IsNullOrEmpty(groupListArg.UID))
                        request.AddParameter("uid", groupListArg.UID);
                    // p=feed is added only when feed data is requested.
                    if (groupListArg.IsGetFeed)
                        request.AddParameter("p", "feed");
                    break;
                case NetDefine.ServiceType.GROUP_TIMElINE:
                    var groupTimelineMsg = data as NetDefine.NormalMessages;
                    if (groupTimelineMsg == null)
                        return null;
                    string groupOwnerUid = DataMgr.Instance.CurrentUserID;
                    // Group timelines need a signed-in user and a group id; either missing is
                    // reported with 021.
                    if (string.IsNullOrEmpty(groupOwnerUid))
                    {
                        Logger.Warn("userId should not be null");
                        reportError("user id is null.");
                        return null;
                    }
                    if (groupTimelineMsg._id.Length == 0)
                    {
                        Logger.Warn("group id should not be null.");
                        reportError("groupId length is zero.");
                        return null;
                    }
                    request.Path = "/groups/timeline";
                    request.Method = WebMethod.Get;
                    request.AddParameter("list_id", groupTimelineMsg._id);
                    request.AddParameter("uid", groupOwnerUid);
                    if (groupTimelineMsg._sinceID.Length > 0)
                        request.AddParameter("since_id", groupTimelineMsg._sinceID);
                    if (groupTimelineMsg._maxID.Length > 0)
                        request.AddParameter("max_id", groupTimelineMsg._maxID);
                    if (groupTimelineMsg._page.Length > 0)
                        request.AddParameter("page", groupTimelineMsg._page);
                    if (!string.IsNullOrEmpty(groupTimelineMsg._count))
                        request.AddParameter("count", groupTimelineMsg._count);
                    // feature is always sent, as text from the argument's value.
                    request.AddParameter("feature", groupTimelineMsg._feature.ToString());
                    break;
                case NetDefine.ServiceType.GET_TRENDS:
                    var getTrends = data as NetDefine.GetTrends;
                    request.Path = "/trends";
                    request.Method = WebMethod.Get;
                    if (!string.IsNullOrEmpty(getTrends._user_id))
                        request.AddParameter("uid", getTrends._user_id);
                    if (!string.IsNullOrEmpty(getTrends._page))
                        request.AddParameter("page", getTrends._page);
                    if (!string.IsNullOrEmpty(getTrends._count))
                        request.AddParameter("count", getTrends._count);
                    break;
                case NetDefine.ServiceType.FOLLOW_TREND:
                    var followTrend = data as NetDefine.FollowTrend;
                    if (followTrend == null)
                    {
                        reportError("param data type error.");
                        return null;
                    }
                    request.Path = "/trends/follow";
                    request.Method = WebMethod.Post;
                    if (followTrend._trendName.Length > 0)
                        request.AddParameter("trend_name", followTrend._trendName);
                    break;
                case NetDefine.ServiceType.DESTORY_TRENDS:
                    var destoryTrend = data as NetDefine.DestoryTrend;
                    if (destoryTrend == null)
                    {
                        reportError("param data type error.");
                        return null;
                    }
                    request.Path = "/trends/destroy";
                    // The only request here using the DELETE method.
                    request.Method = WebMethod.Delete;
                    if (destoryTrend._trendId.Length > 0)
                        request.AddParameter("trend_id", destoryTrend._trendId);
                    break;
                case NetDefine.ServiceType.GET_EMOTIONS:
                    request.Path = "/emotions" + ext;
                    request.Method = WebMethod.Get;
                    break;
                case NetDefine.ServiceType.PUSH_REGISTER:
                    var pushRegisterArg = data as NetDefine.PushRegisterArg;
                    request.Method = WebMethod.Post;
                    request.Path = "/push/register";
                    request.AddParameter("app_id", pushAppId);
                    request.AddParameter("device_serial", DeviceMd5UniqueId);
                    request.AddParameter("device_key", pushRegisterArg.Url);
                    // The boolean goes out as 1 or 0.
                    request.AddParameter("can_push", Convert.ToInt32(pushRegisterArg.CanPush).ToString());
                    break;
                case NetDefine.ServiceType.PUSH_ISWORKING:
                    var pushCheckingArg = data as NetDefine.PushCheckingArg;
                    request.Method = WebMethod.Post;
                    request.Path = "/push/check_v3";
                    request.AddParameter("app_id", pushAppId);
                    request.AddParameter("gdid", pushCheckingArg.Gdid);
                    break;
                case NetDefine.ServiceType.PUSH_SWITCHUSER:
                    var pushSwitchArg = data as NetDefine.PushSwitchUserArg;
                    request.Path = "/push/switch_user_v3";
                    request.Method = WebMethod.Post;
                    request.AddParameter("app_id", pushAppId);
                    request.AddParameter("gdid", pushSwitchArg.Gdid);
                    if (!string.IsNullOrEmpty(pushSwitchArg.LoginUid))
                        request.AddParameter("uid1", pushSwitchArg.LoginUid);
                    if (!string.IsNullOrEmpty(pushSwitchArg.LogoutUid))
                        request.AddParameter("uid2", pushSwitchArg.LogoutUid);
                    break;
                case NetDefine.ServiceType.PUSH_MODIFY:
                    var pushSettingArg = data as NetDefine.PushSettingArg;
                    request.Path = "/push/modify_v3";
                    request.AddParameter("app_id", pushAppId);
                    request.AddParameter("gdid", pushSettingArg.Gdid);
                    request.AddParameter("is_open", Convert.ToInt32(pushSettingArg.IsOpen).ToString());
                    request.AddParameter("switch", pushSettingArg.Switch.ToString());
                    if (!string.IsNullOrEmpty(pushSettingArg.TimeZone))
                        request.AddParameter("time_zone", pushSettingArg.TimeZone);
                    if (!string.IsNullOrEmpty(pushSettingArg.StartTime))
                        request.AddParameter("start_time", pushSettingArg.StartTime);
                    if (!string.IsNullOrEmpty(pushSettingArg.EndTime))
                        request.AddParameter("end_time", pushSettingArg.EndTime);
                    break;
                case NetDefine.ServiceType.PUSH_INSTALL:
                case NetDefine.ServiceType.PUSH_CHANGE:
                case NetDefine.ServiceType.PUSH_CHECK:
                    var pushCmd = data as NetDefine.PushCmd;
                    // PUSH_CHECK may be sent without an argument; install and change need a
                    // PushCmd.
                    if (NetDefine.ServiceType.PUSH_CHECK != type && pushCmd == null)
                    {
                        reportError("param data type error.");
                        return null;
                    }
                    // Path chosen per type; all three share the same query fields and headers.
                    if (NetDefine.ServiceType.PUSH_INSTALL == type)
                        request.Path = "/proxy/push/wp7/install";
                    else if (NetDefine.ServiceType.PUSH_CHANGE == type)
                        request.Path = "/proxy/push/wp7/change";
                    else
                        request.Path = "/proxy/push/wp7/check";
                    request.Method = WebMethod.Get;
                    request.AddParameter("devicetype", "wp7");
                    string pushUid = DataMgr.Instance.CurrentUserID;
                    // The current user id and the app key go as headers, not as parameters.
                    request.AddHeader("cuid", pushUid);
                    request.AddHeader("appkey", ServiceData.AppKey);
                    // Each optional push value is sent only when non-empty.
                    if (pushCmd != null)
                    {
                        if (!string.IsNullOrEmpty(pushCmd._uri))
                            request.AddParameter("deviceid", pushCmd._uri);
                        if (!string.IsNullOrEmpty(pushCmd._switch))
                            request.AddParameter("switch", pushCmd._switch);
                        if (!string.IsNullOrEmpty(pushCmd.startTime))
                            request.AddParameter("st", pushCmd.startTime);
                        if (!string.IsNullOrEmpty(pushCmd.endTime))
                            request.AddParameter("et", pushCmd.endTime);
                    }
                    break;
                case NetDefine.ServiceType.HOT_USER:
                    var hotUserCmd = data as NetDefine.HotUserCmd;
                    if (hotUserCmd == null)
                    {
                        reportError("param data type error.");
                        return null;
                    }
                    request.Path = "/users/hot" + ext;
                    request.Method = WebMethod.Get;
                    // Maps each category to its lower-case name; an unmatched category sends
                    // "default".
                    if (NetDefine.EUserCategory.Ent == hotUserCmd.category)
                        request.AddParameter("category", "ent");
                    else if (NetDefine.EUserCategory.HK_Famous == hotUserCmd.category)
                        request.AddParameter("category", "hk_famous");
                    else if (NetDefine.EUserCategory.Model == hotUserCmd.category)
                        request.AddParameter("category", "model");
                    else if (NetDefine.EUserCategory.Cooking == hotUserCmd.category)
                        request.AddParameter("category", "cooking");
                    else if (NetDefine.EUserCategory.Sport == hotUserCmd.category)
                        request.AddParameter("category", "sport");
                    else if (NetDefine.EUserCategory.Finace == hotUserCmd.category)
                        request.AddParameter("category", "finance");
                    else if (NetDefine.EUserCategory.Tech == hotUserCmd.category)
                        request.AddParameter("category", "tech");
                    else if (NetDefine.EUserCategory.Singer == hotUserCmd.category)
                        request.AddParameter("category", "singer");
                    else if (NetDefine.EUserCategory.Writer == hotUserCmd.category)
                        request.AddParameter("category", "writer");
                    else if (NetDefine.EUserCategory.Moderator == hotUserCmd.category)
                        request.AddParameter("category", "moderator");
                    else if (NetDefine.EUserCategory.Medium == hotUserCmd.category)
                        request.AddParameter("category", "medium");
                    else if (NetDefine.EUserCategory.Stockplayer == hotUserCmd.category)
                        request.AddParameter("category", "stockplayer");
                    else
                        request.AddParameter("category", "default");
                    break;
                case NetDefine.ServiceType.EDIT_GROUP:
                    request.Path = "/groups/update";
                    request.Method = WebMethod.Post;
                    var editGroupCmd = data as NetDefine.CreateGroupCmd;
                    request.AddParameter("name", editGroupCmd.name);
                    request.AddParameter("list_id", editGroupCmd.groupId);
                    break;
                case NetDefine.ServiceType.CREATE_GROUP:
                    request.Path = "/groups/create";
                    request.Method = WebMethod.Get;
                    var createGroupCmd = data as NetDefine.CreateGroupCmd;
                    request.AddParameter("name", createGroupCmd.name);
                    break;
                case NetDefine.ServiceType.DESTROY_GROUP:
                    request.Path = "/groups/destory";
                    request.Method = WebMethod.Post;
                    var destroyGroupCmd = data as NetDefine.CreateGroupCmd;
                    request.AddParameter("list_id", destroyGroupCmd.groupId);
                    break;
                case NetDefine.ServiceType.QUERY_MID:
                    var queryMid = data as NetDefine.QueryMid;
                    if (queryMid == null)
                    {
                        reportError("param data type error.");
                        return null;
                    }
                    request.Method = WebMethod.Get;
                    request.Path = "/statuses/querymid";
                    // A single id sends is_batch=0; several are joined with commas and send
                    // is_batch=1; with no ids neither id nor is_batch is sent, only type.
                    if (queryMid._ids != null && queryMid._ids.Length > 0)
                    {
                        string queryIds = "";
                        if (1 == queryMid._ids.Length)
                        {
                            queryIds = queryMid._ids[0];
                            request.AddParameter("is_batch", "0");
                        }
                        else
                        {
                            request.AddParameter("is_batch", "1");
                            for (int i = 0; i < queryMid._ids.Length; i++)
                            {
                                queryIds += queryMid._ids[i];
                                if (i != queryMid._ids.Length - 1)
                                    queryIds += ",";
                            }
                        }
                        request.AddParameter("id", queryIds);
                    }
                    request.AddParameter("type", queryMid._type);
                    break;
                case NetDefine.ServiceType.UPLOAD_INIT:
                    var uploadInit = data as NetDefine.WeiPanUpload;
                    if (uploadInit == null)
                    {
                        reportError("param data type error.");
                        return null;
                    }
                    request.Method = WebMethod.Get;
                    request.Path = "/file/file_new/upload_init";
                    if (!string.IsNullOrEmpty(uploadInit._fileName))
                        request.AddParameter("file_name", uploadInit._fileName);
                    if (!string.IsNullOrEmpty(uploadInit._size))
                        request.AddParameter("size", uploadInit._size);
                    if (!string.IsNullOrEmpty(uploadInit._receiver_uid))
                        request.AddParameter("receiver_uid", uploadInit._receiver_uid);
                    // Chunked uploads overwrite an existing file of the same name, while
                    // UPLOAD_WHOLE asks for rename.
                    request.AddParameter("on_duplicate", "overwrite");
                    break;
                case NetDefine.ServiceType.UPLOAD_CHUNK:
                    var uploadChunk = data as NetDefine.WeiPanUpload;
                    if (uploadChunk == null)
                    {
                        reportError("param data type error.");
                        return null;
                    }
                    request.Method = WebMethod.Post;
                    request.Path = "/file/file_new/upload_chunk";
                    if (!string.IsNullOrEmpty(uploadChunk._md5))
                        request.AddField("md5", uploadChunk._md5);
                    if (!string.IsNullOrEmpty(uploadChunk._uploadKey))
                        request.AddField("upload_key", uploadChunk._uploadKey);
                    request.AddField("part_number", uploadChunk._partNum.ToString());
                    // merge=yes makes this chunk the final one; parts and file_md5 are then added
                    // as fields after the data file.
                    if (uploadChunk._ifMerge)
                        request.AddField("merge", "yes");
                    request.AddFile("data", uploadChunk._fileName, uploadChunk._stream);
                    if (uploadChunk._ifMerge)
                    {
                        if (!string.IsNullOrEmpty(uploadChunk._parts))
                            request.AddField("parts", uploadChunk._parts);
                        if (!string.IsNullOrEmpty(uploadChunk._fileMd5))
                            request.AddField("file_md5", uploadChunk._fileMd5);
                    }
                    break;
                case NetDefine.ServiceType.UPLOAD_MERGE:
                    var uploadMerge = data as NetDefine.WeiPanUpload;
                    if (uploadMerge == null)
                    {
                        reportError("param data type error.");
                        return null;
                    }
                    request.Method = WebMethod.Get;
                    request.Path = "/file/file_new/upload_merge";
                    if (!string.IsNullOrEmpty(uploadMerge._uploadKey))
                        request.AddParameter("upload_key", uploadMerge._uploadKey);
                    if (!string.IsNullOrEmpty(uploadMerge._parts))
                        request.AddParameter("parts", uploadMerge._parts);
                    if (!string.IsNullOrEmpty(uploadMerge._fileMd5))
                        request.AddParameter("file_md5", uploadMerge._fileMd5);
                    break;
                case NetDefine.ServiceType.UPLOAD_WHOLE:
                    var uploadWhole = data as NetDefine.WeiPanUpload;
                    if (uploadWhole == null)
                    {
                        reportError("param data type error.");
                        return null;
                    }
                    request.Method = WebMethod.Post;
                    request.Path = "/file/file_new/upload_whole";
                    if (!string.IsNullOrEmpty(uploadWhole._fileName))
                        request.AddField("file_name", uploadWhole._fileName);
                    // Whole-file uploads ask the server to rename on a name clash.
                    request.AddField("on_duplicate", "rename");
                    if (!string.IsNullOrEmpty(uploadWhole._receiver_uid))
                        request.AddField("receiver_uid", uploadWhole._receiver_uid);
                    if (!string.IsNullOrEmpty(uploadWhole._fileMd5))
                        request.AddField("md5", uploadWhole._fileMd5);
                    // The data part is attached only when a stream is given; a null stream sends
                    // the fields without a file.
                    if (uploadWhole._stream != null)
                        request.AddFile("data", uploadWhole._fileName, uploadWhole._stream);
                    break;
                case NetDefine.ServiceType.GET_ATTACHMENT_URL:
                    var getUrlArg = data as NetDefine.WeiPanGetUrl;
                    if (getUrlArg == null)
                    {
                        reportError("param data type error.");
                        return null;
                    }
                    request.Method = WebMethod.Get;
                    // The path carries its own version prefix since the file-service base has
                    // none.
                    request.Path = "/2/file/attachment/info";
                    if (!string.IsNullOrEmpty(getUrlArg.fID))
                        request.AddParameter("fid", getUrlArg.fID);
                    request.AddParameter("go", "0");
                    break;
                case NetDefine.ServiceType.UPLOADPROFILEIMAGE:
                    request.Method = WebMethod.Get;
                    request.Path = "/account/avatar_upload";
                    string avatarPath = (data as NetDefine.UploadProfileImageArg).PortraitPath;
                    string avatarExtension = Path.GetExtension(avatarPath);
                    string avatarFileName = Path.GetFileName(avatarPath);
                    // Avatars with a ".png" extension are refused with 021; others are attached as
                    // image/jpeg.
                    if (".png" == avatarExtension)
                    {
                        reportError("image type not support png.");
                        return null;
                    }
                    request.AddFile("image", avatarFileName, avatarPath, "image/jpeg");
                    break;
                case NetDefine.ServiceType.WIDGET_INFO:
                    request.Method = WebMethod.Get;
                    request.Path = "/short_url/widget_info";
                    var widgetCmd = data as NetDefine.WidgetCmd;
                    request.AddParameter("url_short", widgetCmd.url_short);
                    break;
                case NetDefine.ServiceType.GET_SHORTURLINFO:
                    request.Method = WebMethod.Get;
                    request.Path = "/short_url/info";
                    var shortUrlCmd = data as NetDefine.WidgetCmd;
                    request.AddParameter("url_short", shortUrlCmd.url_short);
                    break;
                // Any type without a case is reported as invalid with 021 and no request is built.
                default:
                    reportError("Invaild type");
                    return null;
            }

            // Only the 6 to 1043 band gets the suffix: for a path like "/groups" the result is
            // "/groups?wm=…&from=…&ua=…", and a path already containing '?' is joined with '&'
            // instead.
            if ((int)type >= firstInnerApiType && (int)type < firstWeipanApiType)
            {
                if (-1 == request.Path.IndexOf("?"))
                    request.Path = request.Path + "?";
                else
                    request.Path = request.Path + "&";
                request.Path = request.Path + string.Format("wm={0}&from={1}&ua={2}", ServiceData.WMValue, ServiceData.From, UAValue);
            }
            // Local time formatted with the current culture, added to every built request.
            request.AddParameter("currTime", DateTime.Now.ToString());

            // Logs the parameter list except for the batch count call; NetRequest logs the same
            // list again.
            if (NetDefine.ServiceType.COMMENT_FOWARD_COUNT != type)
            {
                Logger.Info(() =>
                {
                    StringBuilder paramDescrib = new StringBuilder();
                    paramDescrib.Append(string.Format("Request ServerID:{0},Param:", type));
                    var parameters = request.Parameters;
                    if (parameters != null && parameters.Count > 0)
                    {
                        foreach (var pair in parameters)
                        {
                            if ("source" == pair.Name
                                || "c" == pair.Name
                                || "s" == pair.Name
                                || "p" == pair.Name
                                || "gsid" == pair.Name)
                            { continue; }
                            paramDescrib.Append(string.Format("{0}={1} ", pair.Name, pair.Value));
                        }
                    }
                    else
                    {
                        paramDescrib.Append("无");
                    }
                    return paramDescrib.ToString();
                });
            }
            // The request is complete; the caller still sets the base address and sends it.
            return request;
        }

        /// <summary>
        /// Activates an account by logging in first to get a gsid and user id, then sending
        /// ACCOUNT_ACTIVATE with them. callBack gets (success, code, message): "0" on success,
        /// otherwise the server's code or "-1". insideCallBack is replaced at each step and stays
        /// pointing at the activation handler afterwards.
        /// </summary>
        public void UserActivate(string userName, string Password, string nickName, string sex, Action<bool, string, string> callBack)
        {
            Logger.Info(string.Format("Active,UserName:{0}", userName));
            // 获得UserId && GSID ， 以便于与UserId相关的方法进行操作
            string temUserid = "";
            string temGsid = "";

            // Deferred second step, started from the login handler once the login reply has filled
            // temGsid and temUserid.
            Action callAct = () =>
            {
                NetDefine.AccountActivateArg arg = new NetDefine.AccountActivateArg
                    {
                        _nickname = nickName,
                        _gender = sex,
                        _gsid = temGsid,
                        _userId = temUserid
                    };

                // Set before sending so the activation reply reaches this handler; any pending
                // request of this instance completing now would also land here.
                this.insideCallBack = (x1, x2, x3, x4) =>
                {
                    if (!x2)
                    {
                        // Failures carrying an InnErrorRes pass its code and message on; any other
                        // failure object reports "-1".
                        NetDefine.InnErrorRes res = x3 as NetDefine.InnErrorRes;
                        if (res != null)
                            callBack(false, res.ErrNo, res.ErrMsg);
                        else
                            callBack(false, "-1", "激活莫名失败");
                        return;
                    }
                    // Success needs a JResult whose ResultValue is true; a null or false result is
                    // reported as "-1".
                    var jsonRes = x3 as JResult;
                    if (jsonRes != null && jsonRes.ResultValue)
                        callBack(true, "0", "成功");
                    else
                        callBack(false, "-1", "失败");
                };
                // Sent as JSON, so the reply goes through JsonToObject's JResult branch for
                // activation.
                this.NetRequest(NetDefine.ServiceType.ACCOUNT_ACTIVATE, arg, NetDefine.DataType.JSON);

            };
            // Both locals are still empty here, so this branch is the path that runs and login
            // always happens first.
            if (temGsid.Length == 0 || temUserid.Length == 0)
            {
                NetDefine.InnerLogin loginCmd = new NetDefine.InnerLogin()
                    {
                        _userName = userName,
                        _passWord = Password
                    };
                // Login handler: on a JInnerUser reply, the session values are stored and the
                // activation step runs; any other outcome reports "-1".
                this.insideCallBack = (x1, x2, x3, x4) =>
                {
                    if (x2)
                    {
                        JInnerUser reply = x3 as JInnerUser;
                        if (reply != null)
                        {
                            temGsid = reply.Gsid;
                            temUserid = reply.Uid;
                            callAct();
                        }
                        else
                            callBack(false, "-1", "失败");
                    }
                    else
                        callBack(false, "-1", "失败");
                };
                // Sent as JSON so JsonToObject returns the JInnerUser type this handler expects.
                this.NetRequest(NetDefine.ServiceType.INN_LOGIN, loginCmd, NetDefine.DataType.JSON);
            }
        }

        /// <summary>
        /// Optional listener for upload progress; every client created by NetRequest routes its
        /// progress events here through ProgressNotify.
        /// </summary>
        public EventHandler<FileProgressEventArgs> FileProgress;

        /// <summary>
        /// Forwards a progress event to FileProgress when a handler is set; with none set the event
        /// is dropped.
        /// </summary>
        public void ProgressNotify(object sender, FileProgressEventArgs e)
        {
            if (FileProgress != null)
            {
                // Pauses the calling thread 20 ms before each forwarded event, which also delays
                // the client that raised it.
                Thread.Sleep(20);
                FileProgress(sender, e);
            }
        }

        /// <summary>
        /// Splits a batch direct-message delete into requests of at most 20 ids each. Only
        /// BATCH_DELETE_DIRECT_MESSAGE is handled. Other types return true and send nothing, and a
        /// non-BatchCmd argument or a null id array returns false. Each request is sent with
        /// insideCallBack replaced by an empty handler, so no result from these requests reaches a
        /// caller.
        /// </summary>
        public bool GeniusRequest(NetDefine.ServiceType type, NetDefine.CmdBase data)
        {
            switch (type)
            {
                case NetDefine.ServiceType.BATCH_DELETE_DIRECT_MESSAGE:
                    {
                        NetDefine.BatchCmd cmd = null;
                        // The 'is' test guards the cast, so a wrong argument type returns false
                        // instead of throwing.
                        if (data is NetDefine.BatchCmd)
                        {
                            cmd = data as NetDefine.BatchCmd;
                        }
                        else
                        {
                            return false;
                        }

                        if (cmd.idsArray == null)
                        {
                            return false;
                        }
                        else
                        {

                            // Up to 19 ids go out as one request; the original array is reused,
                            // not copied.
                            if (cmd.idsArray.Length < 20)
                            {
                                // Overwrites the caller's insideCallBack with a no-op before
                                // sending, and it stays that way afterwards.
                                this.insideCallBack = (e1, e2, e3, e4) => {};

                                NetDefine.BatchCmd temCmd = new NetDefine.BatchCmd();
                                temCmd.idsArray = cmd.idsArray;
                                this.NetRequest(type, temCmd);
                            }
                            else
                            {
                                // Ids are copied into a 20-slot buffer; a full buffer or the last
                                // id sends a request, trimmed to the filled length by
                                // Array.Resize. For 45 ids the loop sends 20, then 20, then 5.
                                string[] idTems = new string[20];//最大数量不能超过20个
                                int index = 0;
                                for (int i = 0; i < cmd.idsArray.Length; i++)
                                {
                                    idTems[index] = cmd.idsArray[i];

                                    // index counts slots already filled minus one: reaching 19
                                    // means the buffer holds 20 ids.
                                    if (index == 19 || i == cmd.idsArray.Length - 1)//大于19 或 到结尾
                                    {
                                        this.insideCallBack = (e1, e2, e3, e4) => {};

                                        NetDefine.BatchCmd temCmd = new NetDefine.BatchCmd();
                                        Array.Resize(ref idTems, index + 1);
                                        temCmd.idsArray = idTems;
                                        this.NetRequest(type, temCmd);

                                        // After each send, a fresh buffer and a zero index start
                                        // the next chunk; the sent array now belongs to the
                                        // request.
                                        index = 0;
                                        idTems = new string[20];

                                    }
                                    else
                                    {
                                        index += 1;
                                    }
                                }
                            }

                        }
                        break;
                    }
                default:
                    break;
            }
            // True means the type was handled or ignored without error, not that any request
            // succeeded.
            return true;
        }
       
        /// <summary>
        /// Returns the value of the first '&amp;'-separated pair whose name equals parameterName,
        /// or an empty string when none matches. For "a=1&amp;error=E1" and "error" it returns
        /// "E1".
        /// </summary>
        protected static string GetQueryParameter(string input, string parameterName)
        {
            foreach (string item in input.Split('&'))
            {
                var parts = item.Split('=');
                // Names are compared exactly, case included, and only the text between the first
                // and second '=' is returned.
                if (parts[0] == parameterName)
                    return parts[1];
            }
            return string.Empty;
        }
    }
}
