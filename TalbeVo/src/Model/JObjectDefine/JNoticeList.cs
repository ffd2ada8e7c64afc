using System.Collections.Generic;
using Newtonsoft.Json;

namespace TalbeVo.Model.JObjectDefine
{
    /// <summary>
    /// 系统通知
    /// </summary>
    public class NoticeList : JResponseBase<Notice>
    {
        [JsonProperty("unread_count")]
        public int UnreadCount { get; set; }

        [JsonProperty("notification")]
        public Notice[] Notices { get; set; }

        public override Notice[] GetEntities()
        {
            return Notices;
        }
    }

    /// <summary>
    /// 应用用户消息提示
    /// </summary>
    public class AppNoticeList : JResponseBase<AppNotice>
    {
        [JsonProperty("notifications")]
        public AppNotice[] Notices { get; set; }

        public override AppNotice[] GetEntities()
        {
            return Notices;
        }

        /// <summary>
        /// 未读消息数
        /// </summary>
        [JsonProperty("unread_count")]
        public int UnreadCount { get; set; }

        /// <summary>
        /// 用户消息总数
        /// </summary>
        [JsonProperty("total_count")]
        public int TotalCount { get; set; }
    }

    public class AppNotice:JItemBase
    {
        [JsonProperty("user")]
        public JUser User { get; set; }

        [JsonProperty("notification")]
        public Notice Notice { get; set; }

        /// <summary>
        /// 未读消息数
        /// </summary>
        [JsonProperty("unread_count")]
        public int UnreadCount { get; set; }

        /// <summary>
        /// 用户消息总数
        /// </summary>
        [JsonProperty("total_count")]
        public int TotalCount { get; set; }

        public override string GetUniqueId()
        {
            return Notice.App.Appkey;
        }

        public override JUser GetUser()
        {
            return User;
        }
    }

    /// <summary>
    /// Notice
    /// </summary>
    public class Notice:JItemBase
    {
        /// <summary>
        /// 通知ID
        /// </summary>
        [JsonProperty("notification_id")]
        public override string Id { 
            get;
            set; 
        }

        /// <summary>
        /// 标题
        /// </summary>
        [JsonProperty("title")]
        public string Title { get; set; }

        /// <summary>
        /// 内容
        /// </summary>
        [JsonProperty("content")]
        public string Content { get; set; }

        /// <summary>
        /// 发送人UID
        /// </summary>
        [JsonProperty("sender_uid")]
        public string SenderUid { get; set; }

        /// <summary>
        /// 发送时间
        /// </summary>
        [JsonProperty("created_at")]
        public string CreateAt { get; set; }

        [JsonProperty("user")]
        public JUser User { get; set; }

        [JsonProperty("sender_app")]
        public SenderApp App { get; set; }
        
        public string DisplayTime
        {
            get
            {
                if (string.IsNullOrEmpty(_displayTime))
                {
                    _displayTime = TalbeVo.WeiboTool.ConvertTimeStampToRelativeDate(CreateAt);
                }
                return _displayTime;
            }
        }
        private string _displayTime = null;

        /// <summary>
        /// 内容中展现的实体:方便在UI上展现
        /// </summary>
        public List<StatusEntity> Entities { get; set; }

        public override JUser GetUser()
        {
            return User;
        }
    }

    /// <summary>
    /// SenderApp
    /// </summary>
    public class SenderApp
    {
        /// <summary>
        /// 非64位的appkey
        /// </summary>
        [JsonProperty("appkey62")]
        public string Appkey { get; set; }
    }
}
