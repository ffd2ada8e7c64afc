using Newtonsoft.Json;
namespace TalbeVo.Model.JObjectDefine
{
    public class Category
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("child")]
        public DetailCategory[] Child{get;set;}
    }

    public class DetailCategory
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("depart")]
        public string Depart { get; set; }

        [JsonProperty("class")]
        public string JClass { get; set; }
    }
}
