using Newtonsoft.Json;

namespace TalbeVo.Model.JObjectDefine
{
    /// <summary>
    /// 未读数
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class JUnreadCount
    {
        private const int maxCount = 1000;

        [JsonProperty("status")]
        public int NewStatus { get; set; }

        [JsonProperty("follower")]
        public int Followers { get; set; }

        [JsonProperty("dm")]
        public int Dm { get; set; }

        [JsonProperty("mention_status")]
        public int Mentions { get; set; }

        [JsonProperty("mention_cmt")]
        public int MentionComment { get; set; }

        [JsonProperty("cmt")]
        public int Comments { get; set; }

        #region 个人中心

        /// <summary>
        /// 新通知
        /// </summary>
        [JsonProperty("notice")]
        public int Notice { get; set; }

        #endregion

        public int TotalMention
        {
            get
            {
                return Mentions + MentionComment;
            }
        }

        public string DisplayNotice
        {
            get
            {
                if (this.Notice >= maxCount)
                {
                    return this.Notice.ToString().Substring(0, 3) + "..";
                }
                else
                {
                    return this.Notice.ToString();
                }
            }
        }

        public string DisplayFollowers
        {
            get
            {
                if (this.Followers >= maxCount)
                {
                    return this.Followers.ToString().Substring(0, 3) + "..";
                }
                else
                {
                    return Followers.ToString();
                }
            }
        }

        public string DisplayDm
        {
            get
            {
                if (this.Dm >= maxCount)
                {
                    return this.Dm.ToString().Substring(0, 3) + "..";
                }
                else
                {
                    return this.Dm.ToString();
                }
            }
        }

        public string DisplayMentions
        {
            get
            {
                if (this.TotalMention >= maxCount)
                {
                    return this.TotalMention.ToString().Substring(0, 3) + "..";
                }
                else
                {
                    return TotalMention.ToString();
                }
            }
        }

        public string DisplayComments
        {
            get
            {
                if (this.Comments >= maxCount)
                {
                    return Comments.ToString().Substring(0, 3) + "..";
                }
                else
                {
                    return Comments.ToString();
                }
            }
        }
    }
}
