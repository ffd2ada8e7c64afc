/*
 * Defines the locally saved account record. JUserInfor wraps a JInnerUser holding the uid, login
 * tokens and status, and adds unread counts that are not serialized; changes to those counts reach
 * bindings through the UI dispatcher. JInnerUser can set its three login credentials aside,
 * clearing them, and later put them back with Restore. OauthTwoInfo maps an access_token response
 * together with its expires value.
 */
using System.Windows ;

using Newtonsoft.Json;
namespace TalbeVo.Model.JObjectDefine
{
    /// <summary>
    /// 内部测试的时候用来存放 用户的一些信息
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class JInnerUser
    {
        /// <summary>
        /// 必填参数，对应文件的key值 表示此用户保存的彩云文件
        /// </summary>
        [JsonProperty("LID")]
        public string LID { get; set; }

        /// <summary>
        /// 是否自动保存，默认设为false
        /// </summary>      
        [JsonProperty("autoSave")]  
        public bool AutoSave { get; set; }

        /// <summary>
        /// 登录获得的Cookie
        /// </summary>
        [JsonProperty ("gsid")]
        public string Gsid { get; set; }

        [JsonProperty ("gsid_Aes")]
        public byte[] Gsid_Aes { get; set; }


        /// <summary>
        /// 登录获得 oauth token
        /// </summary>
        [JsonProperty("oauth_token")]        
        public string OauthToken { get; set; }
        
        /// <summary>
        /// 登录获得的 oauth token secrect
        /// </summary>
        [JsonProperty("oauth_token_secret")]
        public string OauthTokenSecrect { get; set; }


        [JsonProperty("accessToken_Aes")]
        public byte[] AccessToken_Aes { get; set; }

        [JsonProperty("accessTokenSecrect_Aes")]
        public byte[] AccessTokenSecrect_Aes { get; set; }

        /// <summary>
        /// 读取数据标记为 等待读取，开始读取，读取完成，
        /// 发送数据标记为 脏数据，开始发送，  发送完等待
        /// </summary>
        [JsonProperty("status")]        
        public string Status { get; set; }
        
        [JsonProperty("uid")]        
        public string Uid { get; set; }
        
        [JsonProperty("nick")]        
        public string Nick { get; set; }

        [JsonProperty("screen_name")]  
        public string ScreenName { get; set; }

        [JsonProperty ("user")]
        public JUser User
        { get; set; }

        /// <summary>
        /// 参数备份保留函数，在切换账号失败时用来复原登录状态
        /// </summary>
        public void BackUpAndClear()
        {
            // Call this before Restore. The backups start as null, so Restore without an earlier
            // call sets all three credentials to null, and a second call before Restore copies the
            // already cleared values over the backups.
            backupGsid = Gsid ;
            backupOauthToken = OauthToken ;
            backupOauthTokenSecret = OauthTokenSecrect ; 

            Gsid = "";
            OauthToken = "";
            OauthTokenSecrect = "" ;
        }

        public void Restore()
        {
            // The backups are left in place, so calling Restore again puts back the same values.
            Gsid = backupGsid;
            OauthToken = backupOauthToken;
            OauthTokenSecrect = backupOauthTokenSecret;  
        }

        /// <summary>
        /// These are private and carry no JsonProperty, so under OptIn they are never serialized
        /// and exist only in memory for this object.
        /// </summary>
        private string backupGsid;
        private string backupOauthToken;
        private string backupOauthTokenSecret;
    }

    /// <summary>
    /// 保存OauthTwo的accesstoken
    /// </summary>
    public class OauthTwoInfo
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("expires")]
        public string Expires { get; set; }

    }

    /// <summary>
    /// 保存在本地彩云中关于用户的信息
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class JUserInfor : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        //统一使用RaisePropertyChanged来发送消息通知
        public void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// 用户的uid,token等信息，需要一直保存，以保证相关api的可用性
        /// </summary>
        [JsonProperty("innerUser")]       
        public JInnerUser InnerUser { get; set; }

        /// <summary>
        /// 记录当前账号未读消息的数量
        /// </summary>
        [JsonIgnore]        
        public int TotalCount
        {
            get
            {
                if (_unRead == null)
                {
                    return 0;
                }
                // Sum of five counters on the current JUnreadCount: Comments 2, Dm 1, Mentions 3,
                // Followers 0 and Notice 4 give 10. A null Unread gives 0, and the Unread setter
                // is what notifies this value.
                return _unRead.Comments + _unRead.Dm + _unRead.Mentions  + 
                            _unRead.Followers +  _unRead.Notice ;
            }
        }

        private JUnreadCount _unRead;
        /// <summary>
        /// 统计消息数据
        /// </summary>
        [JsonIgnore]
        public JUnreadCount Unread
        {
            get
            {
                return _unRead;
            }
            set
            {
                // The field changes at once on the calling thread, but both notifications are
                // queued with BeginInvoke and run later on the dispatcher thread. Handlers may
                // therefore run after further assignments.
                _unRead = value;
                //总是在UI线程发送RaisePropertyChanged消息
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    RaisePropertyChanged("Unread");
                    RaisePropertyChanged("TotalCount");
                });
            }
        }

        public void RaiseUnreadChanged()
        {
            // Queues an Unread notification on the dispatcher without touching the field;
            // TotalCount gets no event from this call.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                RaisePropertyChanged("Unread");
            });
            
        }

        /// <summary>
        /// 微博上HeadImage
        /// </summary>
        [JsonProperty("headImage")]       
        public string HeadImage { get; set; }

        /// <summary>
        /// 微博上HeadImage
        /// </summary>
        [JsonProperty("bigHeadImage")]        
        public string BigHeadImage { get; set; }

        public JUserInfor()
        {
            // Starts with an empty JInnerUser, so a freshly constructed record has a non-null
            // InnerUser.
            InnerUser = new JInnerUser();            
        }
    }
}
