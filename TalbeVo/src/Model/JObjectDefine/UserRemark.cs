using Newtonsoft.Json;

namespace TalbeVo.Model.JObjectDefine
{
    public class UserRemark
    {
        [JsonProperty("id")]
        public string Uid { get; set; }

        [JsonProperty("remark")]
        public string Remark { get; set; }
    }
}
