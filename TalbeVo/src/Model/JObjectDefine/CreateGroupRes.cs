using System;
using Newtonsoft.Json;

namespace TalbeVo.Model.JObjectDefine
{
    /// <summary>
    /// CreateGroupRes
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CreateGroupRes
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("idstr")]
        public string idstr { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("full_name")]
        public string FullName { get; set; }

        [JsonProperty("slug")]
        public string Slug { get; set; }

        [JsonProperty("member_count")]
        public int MemberCount { get; set; }

        [JsonProperty("uri")]
        public string Uri { get; set; }

        [JsonProperty("mode")]
        public string Mode { get; set; }

        [JsonProperty("profile_image_url")]
        public string profile_image_url { get; set; }

        [JsonProperty("activity")]
        public string Activity { get; set; }

        [JsonProperty("created_at")]
        public string CreatedAt { get; set; }

        [JsonProperty("user")]
        public JUser User { get; set; }
    }
}
