using System;
using Newtonsoft.Json;

namespace TalbeVo.Model.JObjectDefine
{
    /// <summary>
    /// 注册推送请求返回
    /// </summary>
    public class PushDefine
    {
        /// <summary>
        /// 表示是否注册推送成功
        /// </summary>
        [JsonProperty("result")]
        public bool Result { get; set; }

        public string Gdid { get { return DataObj.Gdid; } }

        /// <summary>
        /// 数据体
        /// </summary>
        [JsonProperty("data")]
        public Data DataObj { get; set; }    

        /// <summary>
        /// Data
        /// </summary>
        public class Data
        {
            /// <summary>
            /// 推送服务器返回的标记
            /// </summary>
            [JsonProperty("gdid")]
            public string Gdid { get; set; }
        }
    }

    /// <summary>
    /// 获取推送开关请求返回
    /// </summary> 
    public class PushSwitchResponse
    {
        [JsonProperty("result")]
        public bool Result { get; set; }

        /// <summary>
        /// 表示数据
        /// </summary>
        [JsonProperty("data")]
        public Data RuleData { get; set; }

        public PushRule Rule { get { return RuleData.Rule; } }


        public class Data
        {
            /// <summary>
            /// Push规则
            /// </summary>
            [JsonProperty("rule")]
            public PushRule Rule { get; set; }
        }
    }

    /// <summary>
    /// 推送规则
    /// </summary>
    public class PushRule
    {
        /// <summary>
        /// 开始推送时间:bjtime
        /// </summary>
        [JsonProperty("start")]
        public string StartTime { get; set; }

        /// <summary>
        /// 推送结束时间:bjtime
        /// </summary>
        [JsonProperty("end")]
        public string EndTime { get; set; }

        /// <summary>
        /// 是否打开开关
        /// </summary>
        [JsonProperty("switch")]
        public int Switch { get; set; }

        /// <summary>
        /// 语言
        /// </summary>
        [JsonProperty("lang")]
        public string Lang { get; set; }

        /// <summary>
        /// 打开
        /// </summary>
        [JsonProperty("open")]
        public string IsOpen { get; set; }

        /// <summary>
        /// 时区
        /// </summary>
        [JsonProperty("zone")]
        public string TimeZone { get; set; }
    }   
}
