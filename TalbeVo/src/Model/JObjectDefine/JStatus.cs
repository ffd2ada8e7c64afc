/*
 * Models one status message read by Json.NET. Because of OptIn, only members marked JsonProperty
 * are read, and several setters derive display state as values arrive: reposts_count and
 * comments_count toggle the matching icon visibility, created_at fills DisplayCreateAt, source
 * pulls the link text into From, and geo decides IsHasLocation. RetweetedStatusDisplay and
 * IsHavePic are computed on first read and then kept, so they reflect the fields as they stand at
 * that moment. An image is attached after loading through SetImageSource, and until then
 * ImageSource falls back to an application resource. JGeo holds the coordinate pair that the geo
 * logic reads.
 */
using System;
using System.Windows.Media;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using Newtonsoft.Json;

using Utils;
using TalbeVo;
using Languages;
namespace TalbeVo.Model.JObjectDefine
{
    /// <summary>
    /// 微博，一条消息
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class JStatus : JItemBase
    {
        /// <summary>
        /// 被转发的个数
        /// </summary>
        private int _fowardCount ;
        /// <summary>
        /// 被评论的个数
        /// </summary>
        private int _commentCount;
        /// <summary>
        /// 消息发表的时间
        /// </summary>
        private string _createdAt;
        /// <summary>
        /// 消息的文本
        /// </summary>
        private string _text;
        /// <summary>
        /// 消息的来源，是一个包含a标签的字符串比如“来自于iphone”
        /// </summary>
        private string _source;
        private bool _favorite;
        private JGeo _GeoInfo;

        public JStatus()
            :base()
        {  
            // Both icons start collapsed. They become visible only when a positive count is
            // assigned through FowardCount or CommentCount.
            FowardImgVisible = Visibility.Collapsed ;
            CommentImgVisible = Visibility.Collapsed ;
        }

        [JsonProperty("reposts_count")]
        public int FowardCount
        {
            get
            {
                return _fowardCount ;
            }
            set
            {
                _fowardCount = value ;
                // Any positive count shows the icon, and zero or a negative count hides it:
                // reposts_count 3 gives Visible, 0 gives Collapsed. FowardImgVisible raises
                // nothing itself, so its notification is sent here, after the count's.
                if (_fowardCount > 0)
                {
                    FowardImgVisible = Visibility.Visible ;
                }
                else
                {
                    FowardImgVisible = Visibility.Collapsed ;
                }
                RaisePropertyChanged("FowardCount");
                RaisePropertyChanged("FowardImgVisible");
            }
        }

        [JsonProperty("comments_count")]
        public int CommentCount
        {
            get
            {
                return _commentCount;
            }
            set
            {
                _commentCount = value;
                // Same rule as FowardCount: comments_count 1 shows the comment icon and 0 hides
                // it.
                if (_commentCount > 0)
                {
                    CommentImgVisible = Visibility.Visible;
                }
                else
                {
                    CommentImgVisible = Visibility.Collapsed;
                }
                RaisePropertyChanged("CommentCount");
                RaisePropertyChanged("CommentImgVisible");
            }
        }


        /// <summary>
        /// Plain auto-property with a public setter. Assigning it directly bypasses the count rule
        /// and raises no notification.
        /// </summary>
        public Visibility FowardImgVisible
        {
            get;
            set;
        }

        public Visibility CommentImgVisible
        {
            get;
            set;
        }

        /// <summary>
        /// 可以通知tiem显示发生改变，方便ui线程及时显示time
        /// </summary>
        public void RaiseTimeChanged()
        {
            // Rebuilds DisplayCreateAt from the raw created_at string kept in _createdAt, then
            // notifies. Nothing else here refreshes the displayed time after deserialization, so
            // call this whenever it should be recomputed.
            DisplayCreateAt = WeiboTool.ConvertToRelativeDate(_createdAt);
            RaisePropertyChanged("DisplayCreateAt");
        }

        public string DisplayCreateAt
        {
            get;
            set;
        }

        [JsonProperty("created_at")]
        public string Create_at
        {
            get
            {
                return _createdAt;
            }
            set
            {
                _createdAt = value;
                // The display text is derived here, but no notification is raised;
                // RaiseTimeChanged is the member that notifies.
                DisplayCreateAt = WeiboTool.ConvertToRelativeDate(_createdAt);
            }
        }

        /// <summary>
        /// 消息的文本
        /// </summary>
        [JsonProperty("text")]
        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value == null ? null : value.Trim(new char[]{ '\u2029' });
            }
        }

        public string From { get; set; }

        [JsonProperty("source")]
        public string Source
        {
            get
            {
                return _source;
            }
            set
            {
                _source = value;
                if (!string.IsNullOrEmpty(_source))
                {
                    // Takes the text between the first '>' and the following "</a>". For <a
                    // href="x">Phone</a>, startIndex is the position of '>' and endIndex that of
                    // "</a>", which gives "Phone" and sets From to TalnenexLanguages.From +
                    // "Phone". With no '>', no closing tag or empty link text, From keeps whatever
                    // value it had; a null or empty source leaves it unchanged too.
                    int startIndex = _source.IndexOf(">");
                    if (-1 != startIndex)
                    {
                        int endIndex = _source.IndexOf("</a>", startIndex, Source.Length - startIndex);
                        string fromString = -1 == endIndex ? string.Empty : _source.Substring(startIndex + 1, endIndex - startIndex - 1);
                        if (!string.IsNullOrEmpty(fromString))
                        {
                            From = TalnenexLanguages.From + fromString;
                        }
                    }
                }
            }
        }

        [JsonProperty("favorited")]
        public bool Favorited
        {
            get
            {
                return _favorite;
            }
            set
            {
                _favorite = value;
                RaisePropertyChanged("Favorited");
            }
        }

        [JsonProperty("distance")]
        public string Distance
        {
            get;
            set;
        }

        [JsonProperty]
        public bool Truncated
        {
            get;
            set;
        }
        /// <summary>
        /// 回复的消息ID
        /// </summary>
        [JsonProperty("in_reply_to_status_id")]
        public string ReplyStatusId
        {
            get;
            set;
        }

        /// <summary>
        /// 回复的用户ID
        /// </summary>
        [JsonProperty("in_reply_to_user_id")]
        public string ReplyUserId
        {
            get;
            set;
        }

        /// <summary>
        /// 缩略图地址，大小约为50*50
        /// </summary>
        [JsonProperty("thumbnail_pic")]
        public string ThumbnailPic
        {
            get;
            set;
        }

        /// <summary>
        /// 中等图片地址，大小约为120*120
        /// </summary>
        [JsonProperty("bmiddle_pic")]
        public string BmiddlePic
        {
            get;
            set;
        }


        /// <summary>
        /// 原始地址，大小不定
        /// </summary>
        [JsonProperty("original_pic")]
        public string OriginalPic
        {
            get;
            set;
        }

        [JsonProperty("in_reply_to_screen_name")]
        public string ReplyScreenName
        {
            get;
            set;
        }
        
        /// <summary>
        /// 消息发表人的信息
        /// </summary>
        [JsonProperty("user")]
        public JUser User
        {
            get;
            set;
        }

        /// <summary>
        /// （作用未知）
        /// </summary>
        [JsonProperty("mlevel")]
        public int Mlevel
        {
            get;
            set;
        }
        
        /// <summary>
        /// 判断是否为谣言，当mlevel等于128时，为谣言
        /// </summary>
        public bool IsRumour
        {
            get
            {
                if (Mlevel == 128)//校正过的谣言mlevel为128
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Nested status of the same type, read from retweeted_status. It stays null when the JSON
        /// has no such key.
        /// </summary>
        [JsonProperty ("retweeted_status")]
        public JStatus RetweetedStatus
        {
            get;
            set;
        }

        private string _RetweetedStatusDisplay = string.Empty;
        
        public string RetweetedStatusDisplay
        {
            get
            {
                // Built on the first read after RetweetedStatus exists, as ScreenName + ":" + Text
                // (e.g. "abc:hello"), or as just the text when the forwarded status has no User. A
                // non-empty result is cached, so later changes to RetweetedStatus are not
                // reflected; an empty result is recomputed on every read.
                if (string.IsNullOrEmpty(_RetweetedStatusDisplay) && RetweetedStatus != null)
                {
                    if (RetweetedStatus.User != null)
                    {
                        _RetweetedStatusDisplay = RetweetedStatus.User.ScreenName + ":" + RetweetedStatus.Text ;
                    }
                    else
                    {
                        _RetweetedStatusDisplay = RetweetedStatus.Text; 
                    }
                }
                return _RetweetedStatusDisplay;
            }
        }

        [JsonProperty("geo")]
        public JGeo GeoInfo 
        {
            get
            {
                return _GeoInfo;
            }
            set
            {
                _GeoInfo = value;
                IsHasLocation = false;
                if (GeoInfo != null)                    
                {
                    if (GeoInfo._value != null && GeoInfo._value.Count == 2)
                    {
                        double x1 = 0, y1 = 0;
                        x1 = Convert.ToDouble(GeoInfo._value[0]);
                        y1 = Convert.ToDouble(GeoInfo._value[1]);
                        if (x1 != 0.0 || y1 != 0.0)
                        {
                            IsHasLocation = true; 
                        }
                    }
                }
            }
        }

        public bool IsHasLocation
        {
            get;
            set;
        }
        #region Image

         /// <summary>
         /// Shared by SetImageSource, IsImageLoaded and ImageSource, and created lazily by
         /// whichever of them runs first.
         /// </summary>
         Utils.WeakReference<BitmapImage> bitmapImage;
        public void SetImageSource(BitmapImage source)
        {
            if (bitmapImage == null)
            {
                bitmapImage = new Utils.WeakReference<BitmapImage>(null);
            }
            bitmapImage.Target = source ;            
            // Bound views then re-read ImageSource, which returns the new image, or the default
            // thumbnail if null was passed.
            RaisePropertyChanged("ImageSource");
        } 
          
        public bool IsImageLoaded
        {
            get
            {
                if (bitmapImage != null && bitmapImage.Target != null && bitmapImage.IsAlive)
                {
                    return true;
                }
                return false;
            }
        }

        public ImageSource ImageSource
        {
            get
            {
                if (bitmapImage == null)
                {
                    bitmapImage = new WeakReference<BitmapImage>(null);
                }
                if (bitmapImage.Target != null && bitmapImage.IsAlive)
                {
                    return bitmapImage.Target;
                }
                // Fallback while no image is held: the S_DefaultThumbnail entry from the
                // application's resources.
                return (BitmapImage)Application.Current.Resources["S_DefaultThumbnail"];
            }
        }
        #endregion

        private bool? _isHavePic = null ;
        /// <summary>
        /// 是否含有图片，此处引用微博第一版的属性
        /// </summary>
        public bool IsHavePic
        {
            get
            {
                // Decided on the first read and cached. It is true if this status has an
                // OriginalPic or the forwarded status has a BmiddlePic; fields set after that
                // first read do not change the result.
                if (!_isHavePic.HasValue)
                {
                    if (!string.IsNullOrEmpty(OriginalPic) ||
                        (RetweetedStatus != null && !string.IsNullOrEmpty(RetweetedStatus.BmiddlePic)))
                    {
                        _isHavePic = true;
                    }
                    else
                    {
                        _isHavePic = false;
                    }
                }
                return _isHavePic.Value;
            }
        }

        /// <summary>
        /// 大图是否已经被下载
        /// </summary>
        public bool IsBigImageDownloaded
        {
            get;
            set;
        }

        /// <summary>
        /// 提及到的链接，主题，用户
        /// </summary>
        [JsonProperty ("Entities")]
        public List<StatusEntity> Entities
        {
            get;
            set;
        }

        /// <summary>
        /// 获得用户
        /// </summary>
        override public JUser GetUser()
        {
            // A status answers with its author, whereas JUser returns itself.
            return User;
        }
    }

    /// <summary>
    /// 地理定位信息
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class JGeo
    {
        /// <summary>
        /// 类型
        /// </summary>
        [JsonProperty ("type")]
        public string type { get; set; }
        /// <summary>
        /// 数值
        /// </summary>
        [JsonProperty("coordinates")]
        public List<string> _value { get; set; }

        /// <summary>
        /// Requires both coordinates to be non-zero, while IsHasLocation needs only one, so
        /// ["39.9","0"] sets IsHasLocation but formats as "". Otherwise it returns "x,y" in the
        /// current culture's number format, e.g. "39.9,116.4". Like the geo setter, it throws on
        /// non-numeric text.
        /// </summary>
        public override string ToString()
        {
            if (_value != null && _value.Count == 2)
            {
                double x1 = 0, y1 = 0;
                x1 = Convert.ToDouble(_value[0]);
                y1 = Convert.ToDouble(_value[1]);
                if (x1 != 0.0 && y1 != 0.0)
                {
                    return x1.ToString() + "," + y1.ToString() ;
                }
            }
            return "";
        }

    }
}
