/*
 * Holds the shared base for list items and two captcha shapes. JItemBase opts in to both Json.NET
 * and data-contract serialization, so only members marked JsonProperty or DataMember are written.
 * IsFirst and IsMore carry neither mark and exist only in memory as display flags. Subclasses such
 * as JBlacklistUser supply GetUser, so code holding any item can reach its user. JCaptcha and
 * XmlCaptcha read the same cpt, pic and q fields from JSON and XML respectively, and only the JSON
 * form has entry.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using Newtonsoft.Json;
using System.Xml.Serialization;
using System.Runtime.Serialization;



namespace TalbeVo.Model.JObjectDefine
{
    [DataContract]
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public abstract class JItemBase : ObservableObject
    {
        private bool _isNewFlag;
        private bool _isFirst;
        private bool _isMore;
        /// <summary>
        /// 获取实体的用户信息
        /// </summary>
        public abstract JUser GetUser();
        /// <summary>
        /// Unlike IsFirst and IsMore, this flag is marked for both serializers, so it survives a
        /// save and reload. Setting it notifies bindings.
        /// </summary>
        [JsonProperty]
        [DataMember]
        public bool  IsNewFlag { get 
        {
            return _isNewFlag;
        }
            set {
                _isNewFlag = value;
                RaisePropertyChanged("IsNewFlag");
            }
        }
        /// <summary>
        /// weibo id
        /// </summary>
        [DataMember]
        [JsonProperty("idstr")]
        public virtual string Id { get; set; }
		 /// <summary>
        /// 删除标记
        /// </summary>
        [DataMember]
        [JsonProperty("deleted")]
        public virtual int IsDeleted { get; set; }
        /// <summary>
        /// 是否是，显示下拉刷新的item
        /// </summary>
        public bool IsFirst { 
            get {
                return _isFirst;
            }
            set {
                _isFirst = value;
                RaisePropertyChanged("IsFirst");
            }
        }
         /// <summary>
        /// 是否是，显示上拉刷新的item
        /// </summary>
        public bool IsMore { get { return _isMore; } 
            set { _isMore = value;
                RaisePropertyChanged("IsMore");
              } }
        /// <summary>
        /// Both serializers write these under their own property names.
        /// </summary>
        [JsonProperty("CurPage")]
        [DataMember]
        public int CurPage { get; set; }
        [DataMember]
        [JsonProperty("NextCursor")]
        public string NextCursor { get; set; }
        /// <summary>
        /// Returns an empty string unless a subclass overrides it.
        /// </summary>
        public virtual string GetUniqueId()
        {
            return string.Empty;
        }

    }

    public class JBlacklistUser : JItemBase
    {
         [JsonProperty("user")]
        public JUser User { get; set; }
         [JsonProperty("created_at")]
        public string CreatedAt { get; set; }
        public override JUser  GetUser()
        {
           return User;
        }
    }
    public class JCaptcha
    {
        [JsonProperty("cpt")]
        public string CPT { get; set; }
        [JsonProperty("pic")]
        public string Pic { get; set; }
        [JsonProperty("q")]
        public string Question { get; set; }
        [JsonProperty("entry")]
        public string Entry { get; set; }
    }
    public class XmlCaptcha
    {
        [XmlElement("cpt")]
        public string CPT { get; set; }
        [XmlElement("pic")]
        public string Pic { get; set; }
        [XmlElement("q")]
        public string Question { get; set; }
    }
}
