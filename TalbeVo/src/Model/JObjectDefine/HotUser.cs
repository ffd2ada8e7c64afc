using Newtonsoft.Json;

namespace TalbeVo.Model.JObjectDefine
{
    public class HotUser
    {
        [JsonProperty("uid")]
        public string Uid { get; set; }

        [JsonProperty("screen_name")]
        public string Nick { get; set; }

        [JsonProperty("profile_image_url")]
        public string Portrait { get; set; }

        [JsonProperty("fans")]
        public string Num { get; set; }

        [JsonProperty("desc")]
        public string Description { get; set; }
    }
}
