using Newtonsoft.Json;

namespace TalbeVo.Model.JObjectDefine
{
    public class AppIcons
    {
        [JsonProperty("list")]
        public AppItem[] Items;

        [JsonProperty("total_number")]
        public string Count { get; set; }
    }

    /// <summary>
    /// 应用项
    /// </summary>
    public class AppItem
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("icon")]
        public string IconUrl { get; set; }

        [JsonProperty("link")]
        public string Link { get; set; }

        [JsonProperty("platform_params")]
        public string Platform_params { get; set; }

        /// <summary>
        /// 未读标签
        /// </summary>
        [JsonProperty("unreadname")]
        public string UnReadName { get; set; }

        /// <summary>
        /// 插件下载
        /// </summary>
        [JsonProperty("download")]
        public string Download { get; set; }

        /// <summary>
        /// 分组id
        /// </summary>
        [JsonProperty("groupid")]
        public string GroupId { get; set; }

        /// <summary>
        /// 分组名称
        /// </summary>
        [JsonProperty("grouptitle")]
        public string GroupTitle { get; set; }

        /// <summary>
        /// 介绍
        /// </summary>
        [JsonProperty("description")]
        public string Description { get; set; }
    }
}
