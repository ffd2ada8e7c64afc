using System.Collections.Generic;
using Newtonsoft.Json;

namespace TalbeVo.Model.JObjectDefine
{
    public class SearchWeiboResponse
    {
        /// <summary>
        /// 话题ID，用于取消话题关注用的一个ID
        /// </summary>
        [JsonProperty("trend_id")]
        public string TrendId
        {
            get;
            set;
        }

        /// <summary>
        /// 当前用户是否关注该话题
        /// </summary>
        [JsonProperty("is_follow")]
        public bool IsFollow
        {
            get;
            set;
        }

        [JsonProperty("statuses")]
        public List<JStatus> Statues
        {
            get;
            set;
        }

    }
}
