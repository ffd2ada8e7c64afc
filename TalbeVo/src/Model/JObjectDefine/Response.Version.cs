/*
 * JVersionRes maps a version-check response: a version string, download and WAP links, an MD5
 * value, a description and a change date, all kept as raw strings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Newtonsoft.Json;
namespace TalbeVo.Model.JObjectDefine
{
    public class JVersionRes
    {
        [JsonProperty("version")]
        public string Version { get; set; }
        [JsonProperty("download")]
        public string Download { get; set; }
        [JsonProperty("wapurl")]
        public string Wapurl { get; set; }
        [JsonProperty("md5")]
        public string Md5 { get; set; }
        [JsonProperty("desc")]
        public string Desc { get; set; }
        [JsonProperty("changedate")]
        public string Changedate { get; set; }
    }
}
