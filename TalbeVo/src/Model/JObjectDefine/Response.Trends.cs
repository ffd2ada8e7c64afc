/*
 * Json.NET targets for trending topics. HotTrends holds a timestamp and a list of Trend items, and
 * GetTrend describes a single hot word with a load-more flag. TopicId and IsTrendsFollowed carry
 * small lookup results. Trend and GetTrend expose Topic, their text wrapped in '#' marks.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Newtonsoft.Json;

namespace TalbeVo.Model.JObjectDefine
{
    public class HotTrends : ObservableObject
    {
        [JsonProperty("time")]
        public string Time { get; set; }

        private List<Trend> _trends;
        [JsonProperty("trends")]
        public List<Trend> Trends
        {
            get { return _trends; }
            set
            {
                _trends = value;
                RaisePropertyChanged("Trends");
            }
        }
        public HotTrends()
        {
            // Starts as an empty list, so Trends is non-null even when the JSON has no "trends"
            // key.
            Trends = new List<Trend>();
        }
    }

    public class Trend
    {
        [JsonProperty("name")]
        public string name { get; set; }
        [JsonProperty("query")]
        public string query { get; set; }
        public string Topic
        {
            get
            {
                // For the name "abc" this gives "#abc#"; a null name gives "##".
                return "#" + name + "#";
            }
        }
      
    }

    public class GetTrend : ObservableObject
    {
        [JsonProperty("trend_id")]
        public string TrendId { get; set; }
        [JsonProperty("hotword")]
        public string HotWord { get; set; }
        [JsonProperty("num")]
        public string Num { get; set; }
        public string Topic
        {
            // Same wrapping as Trend.Topic, but applied to HotWord.
            get { return "#" + HotWord + "#"; }
        }
        private bool _isMore;
        public bool IsMore
        {
            get { return _isMore; }
            set
            {
                _isMore = value;
                RaisePropertyChanged("IsMore");
            }
        }
    }
   
    public class TopicId
    {
        [JsonProperty("topicid")]
        public string Value { get; set; }
    }

    public class IsTrendsFollowed
    {
        [JsonProperty("trend_id")]
        public string TrendId { get; set; }
        [JsonProperty("is_follow")]
        public bool IsFollow { get; set; }
    }

}
