using Newtonsoft.Json;

namespace TalbeVo.Model.JObjectDefine
{
    /// <summary>
    /// JResFriends
    /// </summary>
    public class JResFriends
    {
        /// <summary>
        /// 关系转换的结果值
        /// </summary>
        [JsonProperty("friends")]
        public string ResultValue { get; set; }
    }

    /// <summary>
    /// JFriendShip
    /// </summary>
    public class JFriendShip
    {
        [JsonProperty("id")]
        public string Uid { get; set; }

        [JsonProperty("result")]
        public int Result { get; set; }

        public DetailFriendShip RelationType { get { return (DetailFriendShip)Result; } }
    }
}
