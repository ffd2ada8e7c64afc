using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace TalbeVo.Model.JObjectDefine
{
    /// <summary>
    /// 长链转短链
    /// </summary>
    public class LToSUrl
    {
        /// <summary>
        /// 短链地址
        /// </summary>
        [JsonProperty("url_short")]
        public string Url_short { get; set; }

        /// <summary>
        /// 长链地址
        /// </summary>
        [JsonProperty("url_long")]
        public string Url_long { get; set; }

        /// <summary>
        /// 链接类型:0：普通网页1：视频2：音乐3：活动
        /// </summary>
        [JsonProperty("type")]
        public string type { get; set; }
    }
}
