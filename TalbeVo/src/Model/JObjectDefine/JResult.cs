using Newtonsoft.Json;

namespace TalbeVo.Model.JObjectDefine
{
    /// <summary>
    /// 基本响应类
    /// </summary>
    public class JResult
    {
        /// <summary>
        /// 结果值
        /// </summary>
        [JsonProperty(("result"))]
        public bool ResultValue { get; set; }
    }

    /// <summary>
    /// JResMid
    /// </summary>
    public class JResMid
    {
        /// <summary>
        /// 删除微博返回摘取的微博MID，用于筛选缓存中的角标数据，进行删除操作。
        /// </summary>
        [JsonProperty("mid")]
        public string MidValue { get; set; }
        
    }
}
