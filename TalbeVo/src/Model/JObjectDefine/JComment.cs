using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using TalbeVo;

namespace TalbeVo.Model.JObjectDefine
{
    /// <summary>
    /// JCount
    /// </summary>
    public class JCount
    {
        /// <summary>
        /// 微博Id
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }
        /// <summary>
        /// 评论数
        /// </summary>
        [JsonProperty("comments")]
        public string Comments { get; set; }
        /// <summary>
        /// 转发数
        /// </summary>
        [JsonProperty("reposts")]
        public string Rt { get; set; }
    }

    /// <summary>
    /// JComment
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class JComment:JItemBase
    {
        /// <summary>
        /// 评论数据源
        /// </summary>
        [JsonProperty("source")]
        public string Source { get { return _source; } set { _source = value; if (!string.IsNullOrEmpty(Source)) { int begin = _source.IndexOf(">"); if (-1 != begin) { int end = _source.IndexOf("</a>", begin, Source.Length - begin); if (-1 != end) this.From = Languages.TalnenexLanguages.From + _source.Substring(begin + 1, end - begin - 1); } } } }
        /// <summary>
        /// 回复评论
        /// </summary>
        [JsonProperty("reply_comment")]
        public JComment RelyComment { get; set; }

        /// <summary>
        /// 格式化的创建时间
        /// </summary>
        public string DisplayCreatedAt{get;private set;}
        /// <summary>
        /// 创建时间
        /// </summary>
        [JsonProperty("created_at")]
        public string CreatedAt
        {
            get
            {
                return _createdAt;
            }
            set
            {
                _createdAt = value;
                DisplayCreatedAt = TalbeVo.WeiboTool.ConvertToRelativeDate(value);
            }
        }

        /// <summary>
        /// 评论文本内容
        /// </summary>
        [JsonProperty("text")]
        public string Text { get; set; }

        /// <summary>
        /// 评论人用户
        /// </summary>
        [JsonProperty("user")]
        public JUser User { get; set; }

        /// <summary>
        /// 被回复微博
        /// </summary>
        [JsonProperty("status")]
        public JStatus Status { get; set; }

        private string _source;
        private string _createdAt;

        /// <summary>
        /// 是否可以删除
        /// </summary>
        public bool CanDelete
        {
            get
            {
                if (this.Status != null)
                {
                    if ((this.Status.User.Id == TalbeVo.DataMgr.Instance.CurrentUserID)
                         || (this.User.Id == TalbeVo.DataMgr.Instance.CurrentUserID))
                    {
                        return true;
                    }
                }
                return false;
            }
        }


        /// <summary>
        /// 来源
        /// </summary>
        public string From
        {
            get;
            private set;
        }

        /// <summary>
        /// 微博正文内容中URL替换后的实体信息
        /// </summary>
        [JsonProperty("Entities")]
        public List<StatusEntity> Entities
        {
            get;
            set;
        }

        public override JUser GetUser()
        {
            return User;
        }
    }

    #region 请求去掉关注或者去掉粉丝
    /// <summary>
    /// JRelationShip
    /// </summary>
    public class JRelationShip
    {
        [JsonProperty("source")]
        public JSourceUser Source { get; set; }

        [JsonProperty("target")]
        public JTargetUser Target { get; set; }
    }

    /// <summary>
    /// JSourceUser
    /// </summary>
    public class JSourceUser
    {
        [JsonProperty("id")]
        public string Id{get;set;}

        [JsonProperty("screen_name")]
        public string ScreenName { get; set; }

        [JsonProperty("following")]
        public string Following { get; set; }

        [JsonProperty("followed_by")]
        public string FollowedBy { get; set; }

        [JsonProperty("notifications_enabled")]
        public string NotificationsEnabled { get; set; }
    }

    /// <summary>
    /// JTargetUser
    /// </summary>
    public class JTargetUser
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("screen_name")]
        public string ScreenName { get; set; }

        [JsonProperty("following")]
        public string Following { get; set; }

        [JsonProperty("followed_by")]
        public string FollowingBy { get; set; }

        [JsonProperty("notifications_enabled")]
        public string NotificationsEnabled { get; set; }
    }
#endregion
}
