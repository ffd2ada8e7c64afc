/*
 * Represents one direct message in two ways: as a LINQ to SQL row and as a Json.NET object,
 * together with the view state a message list binds to. Persisted scalar properties carry [Column]
 * and raise change events around each write. JSON fields map by their JsonProperty names, and
 * because serialization is opt-in, Json.NET skips every other member. Derived display properties
 * (Uid, DisplayContent, DisplayTime, DisplayContentShort, the attachment fields and the Is* flags)
 * are computed from stored columns, the deserialized Attachments array or the outgoing MsgToSend,
 * and most cache their first result. Images are held in lazily created holders and fall back to
 * default application resources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.Linq.Mapping;

using TalbeVo.Model;
using TalbeVo.Model.JObjectDefine;

using TalbeVo;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using System.Windows;
using Newtonsoft.Json;
using Utils;

namespace CyneRel.DataBase
{
    /// <summary>
    /// Because of MemberSerialization.OptIn, Json.NET reads or writes only members marked
    /// JsonProperty. [Table] makes the class a LINQ to SQL entity whose mapped members are those
    /// marked [Column].
    /// </summary>
    [Table]
    [JsonObject(MemberSerialization.OptIn)]
    public class MessageItem : ObservableObject
    {
        /// <summary>
        /// These are MIME-type prefixes. AttachType is tested with Contains, so "image/png" counts
        /// as an image and "audio/amr" counts as audio.
        /// </summary>
        const string imgTag = "image/";
        const string audioTag = "audio/";

        // Define ID: private field, public property and database column.
        [JsonIgnore]
        private string _Id;

        /// <summary>
        /// This is the row version column: LINQ to SQL compares it on update and delete to detect
        /// concurrent changes, and the database sets it, which is why it is private and never
        /// assigned here.
        /// </summary>
        [Column(IsVersion = true)]
        private System.Data.Linq.Binary _version;

        /// <summary>
        /// The key is generated by the database, and AutoSync.OnInsert makes LINQ to SQL read the
        /// generated value back into Id after the insert. Each column setter here raises
        /// PropertyChanging before the write and PropertyChanged after it.
        /// </summary>
        [JsonIgnore]
        [Column(IsPrimaryKey = true, IsDbGenerated = true, DbType = "INT NOT NULL Identity", CanBeNull = false, AutoSync = AutoSync.OnInsert)]
        public string Id
        {
            get { return _Id; }
            set
            {
                RaisePropertyChanging("Id");
                _Id = value;
                RaisePropertyChanged("Id");
            }
        }
        /// <summary>
        /// Holds the raw server timestamp from "created_at"; DisplayTime turns it into relative
        /// text.
        /// </summary>
        [JsonProperty("created_at")]
        [Column]
        public string Time
        {
            get { return _Time; }
            set
            {
                RaisePropertyChanging("Time");
                _Time = value;
                RaisePropertyChanged("Time");
            }
        }
        private string _Time;
        private string _uid;
        /// <summary>
        /// Gives the other party in the conversation. When the stored value is empty, it is derived
        /// from the sender and the current user and cached without raising change events. Example:
        /// with current user "7" and recipient "9", sender "7" gives "9", and sender "9" also gives
        /// "9". A stored non-empty value always wins.
        /// </summary>
        [Column]
        public string Uid
        {
            get
            {
                if (string.IsNullOrEmpty(_uid))
                {
                    _uid = SenderUid.Equals(DataMgr.Instance.CurrentUserID) ? RecipientUid : SenderUid;
                }
                return _uid;
            }
            set
            {
                RaisePropertyChanging("Uid");
                _uid = value;
                RaisePropertyChanged("Uid");
            }
        }
        private string _Msgid;
        /// <summary>
        /// Holds the server-side message id from JSON "id", which is distinct from the local
        /// database key Id.
        /// </summary>
        [JsonProperty("id")]
        [Column]
        public string Msgid
        {
            get { return _Msgid; }
            set
            {
                RaisePropertyChanging("Msgid");
                _Msgid = value;
                RaisePropertyChanged("Msgid");
            }
        }

        private string _senderUid;

        [Column]
        [JsonProperty("sender_id")]
        public string SenderUid
        {
            get { return _senderUid; }
            set
            {
                RaisePropertyChanging("SenderUid");
                _senderUid = value;
                RaisePropertyChanged("SenderUid");
            }
        }

        private string _Portrait;
        /// <summary>
        /// Persisted only; Json.NET neither reads nor writes it.
        /// </summary>
        [Column]
        [JsonIgnore]
        public string Portrait
        {
            get { return _Portrait; }
            set
            {
                RaisePropertyChanging("Portrait");
                _Portrait = value;
                RaisePropertyChanged("Portrait");
            }
        }
        private string _RecipientUid;
        [Column]
        [JsonProperty("recipient_id")]
        public string RecipientUid
        {
            get { return _RecipientUid; }
            set
            {
                RaisePropertyChanging("RecipientUid");
                _RecipientUid = value;
                RaisePropertyChanged("RecipientUid");
            }
        }
        private string _RecipientScreenName;
        [JsonProperty("recipient_screen_name")]
        [Column]
        public string RecipientScreenName
        {
            get { return _RecipientScreenName; }
            set
            {
                RaisePropertyChanging("RecipientScreenName");
                _RecipientScreenName = value;
                RaisePropertyChanged("RecipientScreenName");
            }
        }
        private string _SenderScreenName;
        [Column]
        [JsonProperty("sender_screen_name")]
        public string SenderScreenName
        {
            get { return _SenderScreenName; }
            set
            {
                RaisePropertyChanging("SenderScreenName");
                _SenderScreenName = value;
                RaisePropertyChanged("SenderScreenName");
            }
        }

        private string _Content;
        [JsonProperty("text")]
        [Column]
        public string Content
        {
            get { return _Content; }
            set
            {
                RaisePropertyChanging("Content");
                _Content = value;
                RaisePropertyChanged("Content");
            }
        }
        private string _CurUID;
        /// <summary>
        /// Gives the current user id the row belongs to. When empty, it falls back to
        /// DataMgr.Instance.CurrentUserID and caches that value silently, so once the item has been
        /// read, later changes of the current user do not affect it.
        /// </summary>
        [Column]
        [JsonIgnore]
        public string CurUID
        {
            get
            {
                if (string.IsNullOrEmpty(_CurUID))
                {
                    _CurUID = DataMgr.Instance.CurrentUserID;
                }
                return _CurUID;
            }
            set
            {
                RaisePropertyChanging("CurUID");
                _CurUID = value;
                RaisePropertyChanged("CurUID");
            }
        }

        /// <summary>
        /// Starts as the string "-1" rather than null or empty, so a new item carries that value
        /// until it is assigned.
        /// </summary>
        private string _UpDBItemId = "-1";
        [Column]
        [JsonIgnore]
        public string UpDBItemId
        {
            get { return _UpDBItemId; }
            set
            {
                RaisePropertyChanging("UpDBItemId");
                _UpDBItemId = value;
                RaisePropertyChanged("UpDBItemId");
            }
        }
        /// <summary>
        /// Holds outgoing message data for an item being sent. The setter also raises
        /// DisplayContentShort so bindings re-read it. It does not clear the cached short text, so
        /// a value computed before MsgToSend was set stays in place.
        /// </summary>
        [JsonIgnore]
        public MsgSend MsgToSend
        {
            get
            {
                return _MsgToSend;
            }
            set
            {
                _MsgToSend = value;
                RaisePropertyChanged("DisplayContentShort");
                RaisePropertyChanged("MsgToSend");
            }
        }

        private string _AttachFid;
        private string _AttachName;
        private string _AttachType;
        private string _AttachThumbnail;
        private string _AttachS3_url;

        /// <summary>
        /// Each Attach* getter returns the stored column value when it is non-empty. Otherwise it
        /// returns the matching field of the first deserialized attachment, or an empty string if
        /// there is none; this fallback is returned but not stored in the field. Example: with
        /// _AttachType empty and Attachments[0].Type "image/jpeg", the getter gives "image/jpeg";
        /// with Attachments null or empty, it gives "".
        /// </summary>
        [Column]
        [JsonIgnore]
        public string AttachFid
        {
            get
            {
                if (string.IsNullOrEmpty(_AttachFid))
                {
                    return Attachments != null && Attachments.Length > 0 ? (Attachments[0].Fid) : (string.Empty);
                }
                return _AttachFid;
            }
            set
            {
                RaisePropertyChanging("AttachFid");
                _AttachFid = value;
                RaisePropertyChanged("AttachFid");
            }
        }

        [Column]
        [JsonIgnore]
        public string AttachName
        {
            get
            {
                if (string.IsNullOrEmpty(_AttachName))
                {
                    return Attachments != null && Attachments.Length > 0 ? (Attachments[0].Name) : (string.Empty);
                }
                return _AttachName;
            }
            set
            {
                RaisePropertyChanging("AttachName");
                _AttachName = value;
                RaisePropertyChanged("AttachName");
            }
        }

        [Column]
        [JsonIgnore]
        public string AttachType
        {
            get
            {
                if (string.IsNullOrEmpty(_AttachType))
                {
                    return Attachments != null && Attachments.Length > 0 ? (Attachments[0].Type) : (string.Empty);
                }
                return _AttachType;

            }
            set
            {
                RaisePropertyChanging("AttachType");
                _AttachType = value;
                RaisePropertyChanged("AttachType");
            }
        }
        [Column]
        [JsonIgnore]
        public string AttachThumbnail
        {
            get
            {
                if (string.IsNullOrEmpty(_AttachThumbnail))
                {
                    return Attachments != null && Attachments.Length > 0 ? (Attachments[0].Thumbnail) : (string.Empty);
                }
                return _AttachThumbnail;
            }
            set
            {
                RaisePropertyChanging("AttachThumbnail");
                _AttachThumbnail = value;
                RaisePropertyChanged("AttachThumbnail");
            }
        }

        [Column]
        [JsonIgnore]
        public string AttachS3_url
        {
            get
            {
                if (string.IsNullOrEmpty(_AttachS3_url))
                {
                    return Attachments != null && Attachments.Length > 0 ? (Attachments[0].S3_url) : (string.Empty);
                }
                return _AttachS3_url;
            }
            set
            {
                RaisePropertyChanging("AttachS3_url");
                _AttachS3_url = value;
                RaisePropertyChanged("AttachS3_url");
            }
        }

        /// <summary>
        /// Filled from JSON "attachinfo". It has no [Column], so only the Attach* columns carry
        /// attachment data in the table, and only the first element is ever read here.
        /// </summary>
        [JsonProperty("attachinfo")]
        public JAttachment[] Attachments { get; set; }

        /// <summary>
        /// Sender and Recipient are deserialized user objects and are not mapped to columns.
        /// </summary>
        [JsonProperty("sender")]
        public JUser Sender { get; set; }
        [JsonProperty("recipient")]
        public JUser Recipient { get; set; }

        [JsonIgnore]
        private string _displayContent;
        /// <summary>
        /// Returns the first non-empty text among Content and MsgToSend.content and caches it once
        /// found. If both are empty, it returns null and tries again on every read. No change event
        /// is raised when the cache fills.
        /// </summary>
        [JsonIgnore]
        public string DisplayContent
        {
            get
            {
                if (string.IsNullOrEmpty(_displayContent))
                {
                    if (!string.IsNullOrEmpty(Content))
                    {
                        _displayContent = Content;

                    }
                    else if (MsgToSend != null)
                    {
                        _displayContent = MsgToSend.content;
                    }
                }
                return _displayContent;
            }
        }

        [JsonIgnore]
        public List<StatusEntity> Entities { get; set; }

        private string _displayTime;
        /// <summary>
        /// Gives the relative form of Time from WeiboTool.ConvertToRelativeDate and caches it.
        /// RefreshDisplayTime clears the cache so the text is recomputed.
        /// </summary>
        [JsonIgnore]
        public string DisplayTime
        {
            get
            {
                if (string.IsNullOrEmpty(_displayTime))
                {
                    _displayTime = TalbeVo.WeiboTool.ConvertToRelativeDate(Time);
                }
                return _displayTime;
            }
        }

        private string _displayContentShort;
        /// <summary>
        /// Builds short preview text by passing 20 as the limit to ChineseWordHelper.GetString.
        /// Content with a non-image, non-audio attachment gives trimmed Content plus AttachS3_url.
        /// Content with no attachment type gives trimmed Content. Content with an image or audio
        /// attachment leaves the value null. With no Content, the trimmed MsgToSend.content is
        /// used. A null result is recomputed on every read. The setter overrides the computed text
        /// and notifies.
        /// </summary>
        [JsonIgnore]
        public string DisplayContentShort
        {
            get
            {
                if (string.IsNullOrEmpty(_displayContentShort))
                {
                    if (!string.IsNullOrEmpty(Content))
                    {
                        if (!string.IsNullOrEmpty(AttachType))
                        {
                            // Example: AttachType "application/pdf" with Content "see" yields
                            // GetString("see" + url, 20), while "image/jpeg" skips the assignment.
                            if (!AttachType.Contains(imgTag) && !AttachType.Contains(audioTag))
                            {
                                _displayContentShort = Utils.ChineseWordHelper.GetString(Content.Trim() + AttachS3_url, 20);
                            }
                        }
                        else
                        {
                            _displayContentShort = Utils.ChineseWordHelper.GetString(Content.Trim(), 20);
                        }
                    }
                    else if (MsgToSend != null)
                    {
                        _displayContentShort = Utils.ChineseWordHelper.GetString(MsgToSend.content.Trim(), 20);
                    }
                }
                return _displayContentShort;
            }
            set
            {
                _displayContentShort = value;
                RaisePropertyChanged("DisplayContentShort");
            }
        }

        /// <summary>
        /// These hold the attachment thumbnail and the sender portrait. Each is created on first
        /// access and reported as loaded only while Target is non-null and IsAlive is true.
        /// </summary>
        [JsonIgnore]
        private WeakReference<BitmapImage> bitmapImage;
        [JsonIgnore]
        private WeakReference<BitmapImage> profileBitmapImage;
        [JsonIgnore]
        public bool IsImageDownloaded
        {
            get
            {
                if (bitmapImage != null && bitmapImage.Target != null && bitmapImage.IsAlive)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// Returns the held bitmap, or the "S_DefaultThumbnail" application resource when none is
        /// held, so bindings show the default until SetImageSource supplies an image.
        /// </summary>
        [JsonIgnore]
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
                else
                {
                    return (System.Windows.Media.Imaging.BitmapImage)Application.Current.Resources["S_DefaultThumbnail"];
                }

            }
        }
        /// <summary>
        /// Creates the holder if needed, stores the thumbnail in it and notifies ImageSource so
        /// bindings replace the default with it.
        /// </summary>
        public void SetImageSource(BitmapImage img)
        {
            if (bitmapImage == null)
            {
                bitmapImage = new WeakReference<BitmapImage>(null);
            }
            bitmapImage.Target = img;
            RaisePropertyChanged("ImageSource");
        }

        [JsonIgnore]
        public ImageSource PictureSource { get; set; }

        [JsonIgnore]
        public bool IsProfileImageLoaded
        {
            get
            {
                if (profileBitmapImage != null && profileBitmapImage.Target != null && profileBitmapImage.IsAlive)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// Follows the same pattern as ImageSource but falls back to "S_DefaultProfile".
        /// SetProfileImageSource supplies the real portrait and notifies.
        /// </summary>
        [JsonIgnore]
        public ImageSource ProfileImageSource
        {
            get
            {
                if (profileBitmapImage == null)
                {
                    profileBitmapImage = new WeakReference<BitmapImage>(null);
                }
                if (profileBitmapImage.Target != null && profileBitmapImage.IsAlive)
                {
                    return profileBitmapImage.Target;
                }
                else
                {
                    return (System.Windows.Media.Imaging.BitmapImage)Application.Current.Resources["S_DefaultProfile"];
                }

            }
        }
        public void SetProfileImageSource(BitmapImage img)
        {
            if (profileBitmapImage == null)
            {
                profileBitmapImage = new WeakReference<BitmapImage>(null);
            }
            profileBitmapImage.Target = img;
            RaisePropertyChanged("ProfileImageSource");
        }

        private string _attachPicUrl;
        /// <summary>
        /// Gives the picture location. When AttachType contains "image/", this is the attachment
        /// thumbnail. When there is no AttachType and fileName ends in .jpg or .png in any letter
        /// case, it is the local MsgToSend.filePath; for example, "Shot.PNG" gives filePath.
        /// Otherwise the last stored value, from an earlier read or the setter, is returned
        /// unchanged. The setter raises no change event.
        /// </summary>
        [JsonIgnore]
        public string AttachPicUrl
        {
            get
            {
                if (!string.IsNullOrEmpty(AttachType))
                {
                    if (AttachType.Contains(imgTag))
                        _attachPicUrl = AttachThumbnail;
                }
                else if (MsgToSend != null && !string.IsNullOrEmpty(MsgToSend.fileName))
                {
                    if (MsgToSend.fileName.EndsWith(".jpg", StringComparison.InvariantCultureIgnoreCase) ||
                         MsgToSend.fileName.EndsWith(".png", StringComparison.InvariantCultureIgnoreCase))
                    {
                        _attachPicUrl = MsgToSend.filePath;
                    }
                }
                return _attachPicUrl;
            }
            set
            {
                _attachPicUrl = value;
            }
        }

        private bool? isHasPic;
        /// <summary>
        /// Decided on first read and cached. It is true for an "image/" attachment type or, when
        /// AttachType is empty, for a .jpg or .png outgoing file name. Later changes to AttachType
        /// or MsgToSend do not change the answer. A non-empty AttachType that is not an image gives
        /// false without looking at MsgToSend.
        /// </summary>
        [JsonIgnore]
        public bool IsHasPic
        {
            get
            {
                if (isHasPic == null)
                {
                    isHasPic = false;
                    if (!string.IsNullOrEmpty(AttachType))
                    {
                        if (AttachType.Contains(imgTag))
                            isHasPic = true;
                    }
                    else if (MsgToSend != null && !string.IsNullOrEmpty(MsgToSend.fileName))
                    {
                        if (MsgToSend.fileName.EndsWith(".jpg", StringComparison.InvariantCultureIgnoreCase) ||
                             MsgToSend.fileName.EndsWith(".png", StringComparison.InvariantCultureIgnoreCase))
                        {
                            isHasPic = true;
                        }
                    }
                }
                return isHasPic.Value;
            }
        }
        private bool? isHasLocation;
        /// <summary>
        /// True when Content starts with the localized ShareLocation text immediately followed by
        /// "http". The result is cached on first read, so if Content is null at that moment, the
        /// result stays false.
        /// </summary>
        [JsonIgnore]
        public bool IsHasLocation
        {
            get
            {
                if (isHasLocation == null)
                {
                    isHasLocation = false;
                    if (Content != null && Content.StartsWith(Languages.TalnenexLanguages.ShareLocation + "http"))
                    {
                        isHasLocation = true;
                    }
                }
                return isHasLocation.Value;
            }
        }

        /// <summary>
        /// IsPlaying, IsNew, IsDownloading, IsTimeVisible and IsMore hold view state only. They are
        /// not columns and are not serialized, and each setter raises its change event
        /// unconditionally.
        /// </summary>
        private bool isPlaying;
        [JsonIgnore]
        public bool IsPlaying
        {
            get
            {
                return isPlaying;
            }
            set
            {
                isPlaying = value;
                RaisePropertyChanged("IsPlaying");
            }
        }

        private bool? isHasRecord;
        /// <summary>
        /// Cached on first read in the same way as IsHasPic. When an attachment type is set, it is
        /// true for an "audio/" type or for an AttachName ending in .amr or .wav, and AttachName
        /// falls back to the first attachment's name. Without an attachment type, the outgoing file
        /// name is checked for .amr or .wav; for example, "voice.AMR" gives true.
        /// </summary>
        [JsonIgnore]
        public bool IsHasRecord
        {
            get
            {
                if (isHasRecord == null)
                {
                    isHasRecord = false;
                    if (!string.IsNullOrEmpty(AttachType))
                    {
                        if (AttachType.Contains(audioTag)
                            || AttachName.EndsWith(".amr", StringComparison.InvariantCultureIgnoreCase)
                            || AttachName.EndsWith(".wav", StringComparison.InvariantCultureIgnoreCase))
                        {
                            isHasRecord = true;
                        }
                    }
                    else if (MsgToSend != null && !string.IsNullOrEmpty(MsgToSend.fileName))
                    {
                        if (MsgToSend.fileName.EndsWith(".amr", StringComparison.InvariantCultureIgnoreCase) ||
                            MsgToSend.fileName.EndsWith(".wav", StringComparison.InvariantCultureIgnoreCase))
                        {
                            isHasRecord = true;
                        }
                    }
                }
                return isHasRecord.Value;
            }
        }

        private MsgSend _MsgToSend;

        private bool _isNew;
        [JsonIgnore]
        public bool IsNew
        {
            get
            {
                return _isNew;
            }
            set
            {
                _isNew = value;
                RaisePropertyChanged("IsNew");
            }
        }
        private bool _isDownloading;
        [JsonIgnore]
        public bool IsDownloading
        {
            get
            {
                return _isDownloading;
            }
            set
            {
                _isDownloading = value;
                RaisePropertyChanged("IsDownloading");
            }
        }

        /// <summary>
        /// Defaults to Collapsed until it is set.
        /// </summary>
        Visibility _isTimeVisible = Visibility.Collapsed;
        [JsonIgnore]
        public Visibility IsTimeVisible
        {
            get
            {
                return _isTimeVisible;
            }
            set
            {
                _isTimeVisible = value;
                RaisePropertyChanged("IsTimeVisible");
            }
        }
        /// <summary>
        /// Clears the cached relative time and notifies, so the next read of DisplayTime recomputes
        /// it from Time.
        /// </summary>
        public void RefreshDisplayTime()
        {
            _displayTime = null;
            RaisePropertyChanged("DisplayTime");
        }

        private bool _isMore = false;
        [JsonIgnore]
        public bool IsMore
        {
            get
            {
                return _isMore;
            }
            set
            {
                _isMore = value;
                RaisePropertyChanged("IsMore");
            }
        }
    }

}
