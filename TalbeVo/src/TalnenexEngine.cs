/*
 * Two plain holders used around network requests. StateInfo pairs a CmdBase request with paging
 * values and a DataType. otherCallbackResponse carries a callback's request and queue ids, its
 * response stream, error codes and text content. Neither type does anything beyond setting field
 * defaults.
 */
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Info;
using System.Net.NetworkInformation;
using Hammock;
using Hammock.Web;
using Hammock.Authentication.OAuth;
using Hammock.Authentication.Basic;
using Hammock.Authentication;
using Hammock.Model;

using System.IO.IsolatedStorage;
using System.IO;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System.Xml.Serialization;

using System.Windows;
using Microsoft.Phone.Tasks;

using TalbeVo.Model;
using TalbeVo.Model.JObjectDefine;
using TalbeVo;

using System.Windows.Resources;
using System.Windows.Media.Animation;



using System.Windows.Threading;


using System.ServiceModel;

using Microsoft.Xna.Framework.Media;

using NetDefine;


namespace TalbeVo
{
    /// <summary>
    /// 请求消息
    /// </summary>
    public class StateInfo
    {
        /// <summary>
        /// Typed as CmdBase so any request subclass fits; readers cast back to the concrete type.
        /// </summary>
        public CmdBase requestParam;

        public string sinceId = "";//微博的ID 
        public string Id = ""; //关于微博的ID
        public int count = 0; //请求返回的条数
        public DataType dataType;//StateInfo 包括结果需要的各种信息

        public StateInfo()
        {
            count = 0;
            sinceId = "";
        }
    }
    /// <summary>
    /// 请求回调结果
    /// </summary>
    public class otherCallbackResponse
    {
        public string _requestID = "";
        public string _queueID = "";

        /// <summary>
        /// Has no initializer and starts null; this class neither opens nor closes it.
        /// </summary>
        public Stream _stream;

        public string _errCode = "";
        public string _specificCode = "";
        public string _content = "";
    }
}
