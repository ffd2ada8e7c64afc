using System;
using Newtonsoft.Json;

namespace TalbeVo.Model.JObjectDefine
{
    #region 短链解析

    /// <summary>
    /// 音乐解析
    /// </summary>
    public class JWidget
    {
        /// <summary>
        /// 艺术家
        /// </summary>
        [JsonProperty("artist")]
        public string Artist { get; set; }
        /// <summary>
        /// 歌曲
        /// </summary>
        [JsonProperty("song")]
        public string Song { get; set; }
        /// <summary>
        /// 音乐长链地址
        /// </summary>
        [JsonProperty("songurl")]
        public string SongUrl { get; set; }
        /// <summary>
        /// 提供者
        /// </summary>
        [JsonProperty("provider")]
        public string Provider { get; set; }
        /// <summary>
        /// 提供者地址
        /// </summary>
        [JsonProperty("provider_url")]
        public string Provider_Url { get; set; }
        /// <summary>
        /// 提供者LOGO
        /// </summary>
        [JsonProperty("provider_logo")]
        public string Provider_Logo { get; set; }
    }
    /// <summary>
    /// 短链解析
    /// </summary>
    public class ShortURLInfo
    {
        [JsonProperty("url_short")]
        public string ShortUrl { get; set; }

        [JsonProperty("url_long")]
        public string LongUrl { get; set; }
        [JsonProperty("type")]
        public int Type { get; set; }
        [JsonProperty("title")]
        public string Title { get; set; }
        [JsonProperty("description")]
        public string Description { get; set; }
        [JsonProperty("annotations")]
        public JShortUrlAnnotation[] Annotations { get; set; }
    }

    public class JShortUrlAnnotation
    {
        /// <summary>
        /// 图片
        /// </summary>
        [JsonProperty("pic")]
        public string PicUrl { get; set; }
        /// <summary>
        /// 视频
        /// </summary>
        [JsonProperty("mp4")]
        public string Mp4Url { get; set; }
        [JsonProperty("type")]
        public int Type { get; set; }
        /// <summary>
        /// 标题
        /// </summary>
        [JsonProperty("title")]
        public string Title { get; set; }
    }
    /// <summary>
    /// 音乐
    /// </summary>
    public class AudioInfo
    {
        /// <summary>
        /// 音乐资源的Uri
        /// </summary>
        [JsonProperty("Source")]
        public Uri Source { get; set; }
        /// <summary>
        /// 艺术家
        /// </summary>
        [JsonProperty("Artist")]
        public string Artist { get; set; }
        /// <summary>
        /// 标题
        /// </summary>
        [JsonProperty("Title")]
        public string Title { get; set; }
        /// <summary>
        /// Mp3专辑
        /// </summary>
        [JsonProperty("Album")]
        public string Album { get; set; }
        /// <summary>
        /// 专辑图片
        /// </summary>
        [JsonProperty("AlbumPhoto")]
        public Uri AlbumPhoto { get; set; }

        public AudioInfo(Uri source, string artist, string title, string album, Uri albumPhoto)
        {
            Source = source;
            Artist = artist;
            Title = title;
            Album = album;
            AlbumPhoto = albumPhoto;
        }

    }
    /// <summary>
    /// 视频
    /// </summary>
    public class VideoInfo
    {
        /// <summary>
        /// 视频Icon
        /// </summary>
        public System.Windows.Media.Imaging.BitmapImage VideoImage { get; set; }
        public string Mp4URL { get; set;}
    }
    #endregion 短链解析
}
