/*
 * Models a direct message for display, either received from the service or composed locally as a
 * MsgSend. When the server fields are empty, Time and DisplayContentShort fall back to the
 * attached MsgSend. DisplayContentShort and DisplayTime are computed on first read and then
 * cached. The avatar is kept in a WeakReference<BitmapImage> wrapper and replaced by a default
 * resource when absent.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Newtonsoft.Json;
using System.Windows.Media.Imaging;
using Utils;
using TalbeVo;
using NetDefine;


namespace TalbeVo.Model.JObjectDefine
{
    /// <summary>
    /// Same fields as Attachment. JMsg.Attachments uses Attachment, not this class.
    /// </summary>
    public class JAttachment
    {
        [JsonProperty("fid")]
        public string Fid { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; }
        [JsonProperty("thumbnail")]
        public string Thumbnail { get; set; }
        [JsonProperty("s3_url")]
        public string S3_url { get; set; }

    }
    public class JMsg:ObservableObject
    {
        [JsonProperty("id")]
        public string ID { get; set; }

        /// <summary>
        /// Backing value for Time. It stays empty until the JSON "created_at" value or the setter
        /// fills it.
        /// </summary>
        private string _time;
        [JsonProperty("created_at")]
        public string Time { get {
            // With no server time, an outgoing message shows its local creation time from
            // MsgSend.curDate. With neither, Time is an empty string.
            if (string.IsNullOrEmpty(_time))
            {
                if (MsgToSend != null)
                    return WeiboTool.ConverDateTimeToString(MsgToSend.curDate);
                else
                    return "";
            }
            else return _time;
        } 
            set {
                _time = value;
            } }
        [JsonProperty("text")]
        public string Content { get; set; }
        [JsonProperty("sender_screen_name")]
        public string SenderScreenName { get; set; }
        [JsonProperty("recipient_screen_name")]
        public string RecipientScreenName { get; set; }
        [JsonProperty("recipient")]
        public JUser Recipient { get; set; }
        [JsonProperty("sender")]
        public JUser Sender { get; set; }
        [JsonProperty("type")]
        public string Type { get; set; }
        [JsonProperty("attachments")]
        public Attachments Attachments { get; set; }
        /// <summary>
        /// Matched with Contains against the attachment Type, so "image/png" and "audio/amr" both
        /// count.
        /// </summary>
        const string imgTag = "image/";
        const string audioTag = "audio/";
        private string _displayContentShort;
        public string DisplayContentShort
        {            
            get
            {
                // Once cached, later changes to Content or Attachments are not reflected until the
                // setter replaces the value. If every source is empty, the value stays null and is
                // recomputed on each read.
                if (string.IsNullOrEmpty(_displayContentShort))
                {
                    if (!string.IsNullOrEmpty(Content))
                    {
                        // With exactly one attachment that is neither image nor audio, its S3_url
                        // is appended before cutting to 20. With a single image or audio
                        // attachment, only the text is cut to 20. Empty Content falls back to the
                        // outgoing message's text.
                        if (Attachments != null && Attachments._Attachments != null && Attachments._Attachments.Length == 1)
                        {
                            var attach = Attachments._Attachments[0];
                            // A null Type takes the else branch, so only the trimmed text is
                            // shown.
                            if(attach.Type!=null&&!attach.Type.Contains(imgTag)&&
                                !attach.Type.Contains(audioTag))
                            _displayContentShort = ChineseWordHelper.GetString(Content.Trim() + attach.S3_url, 20);
                            else
                            _displayContentShort = ChineseWordHelper.GetString(Content.Trim(), 20);
                        }
                        else
                        _displayContentShort= ChineseWordHelper.GetString(Content.Trim(), 20);
                        
                    }
                    else if (MsgToSend != null)
                        _displayContentShort = ChineseWordHelper.GetString(MsgToSend.content.Trim(), 20);                       
                } return _displayContentShort;
            }
            // Replaces the cached text and notifies bindings. Setting null or empty makes the next
            // read recompute it.
            set
            {
                _displayContentShort = value;
                RaisePropertyChanged("DisplayContentShort");      
            }

        }
      
        private MsgSend _msgToSend;
        public MsgSend MsgToSend
        {
            get
            {
                return _msgToSend;
            }
            set
            {
                _msgToSend = value;
                // DisplayContentShort is raised so bindings re-read it. If it was still uncached,
                // the next read now picks up MsgToSend.content.
                RaisePropertyChanged("DisplayContentShort");
                RaisePropertyChanged("MsgToSend");
            }
        }
        /// <summary>
        /// Stays null until ProfileImageSource or SetProfileImageSource first creates the wrapper.
        /// </summary>
        private WeakReference<BitmapImage> profileBitmapImage;

        /// <summary>
        /// 头像图片是否已经加载
        /// </summary>
        public bool IsProfileImageLoaded
        {
            get
            {
                // True only while the wrapper still holds an image. A fresh wrapper created with
                // null reports false.
                if (profileBitmapImage != null && profileBitmapImage.Target != null && profileBitmapImage.IsAlive)
                    return true;
                else return false;

            }
        }

        /// <summary>
        /// The profile image for this status.
        /// </summary>
        public ImageSource ProfileImageSource
        {
            get
            {
                if (profileBitmapImage == null)
                    profileBitmapImage = new WeakReference<BitmapImage>(null);

                if (profileBitmapImage.Target != null && profileBitmapImage.IsAlive)
                    return profileBitmapImage.Target;

                // Falls back to the shared "S_DefaultProfile" application resource; the cast
                // throws if that resource is not a BitmapImage.
                return (BitmapImage)Application.Current.Resources["S_DefaultProfile"];

            }
        }
        /// <summary>
        /// Stores the loaded avatar and raises ProfileImageSource, so bound images switch from the
        /// default to it.
        /// </summary>
        public void SetProfileImageSource(BitmapImage img)
        {
            if (profileBitmapImage == null)
                profileBitmapImage = new WeakReference<BitmapImage>(null);
            profileBitmapImage.Target = img;
            RaisePropertyChanged("ProfileImageSource");
        }
        private string _displayTime;
        /// <summary>
        /// Gets the displayable time of this blog.
        /// </summary>
        public string DisplayTime
        {
            get
            {
                // Computed from Time on first read and cached, so the relative text does not
                // advance while the object lives. An empty result is recomputed on the next read.
                if (string.IsNullOrEmpty(_displayTime))
                    _displayTime = WeiboTool.ConvertToRelativeDate(Time);
                return _displayTime;
            }
        }
        private bool _isMore;
        public bool IsMore
        {
            get { return _isMore; }
            set {
                _isMore = value; RaisePropertyChanged("IsMore");
            }
        }
    }
    /// <summary>
    /// Matches the JSON shape where the array sits under an "attachment" key. DisplayContentShort
    /// reads _Attachments through it.
    /// </summary>
    public class Attachments
    {
        [JsonProperty("attachment")]
       public Attachment[]  _Attachments{ get; set; }
    }
    public class Attachment
    {
        [JsonProperty("fid")]
        public  string Fid { get; set; }
        [JsonProperty("name")]
         public string Name { get; set; }
        [JsonProperty("type")]        
         public string Type { get; set; }
        [JsonProperty("thumbnail")]
        public string Thumbnail { get; set; }
        [JsonProperty("s3_url")]        
        public string S3_url { get; set; }
    }
}
