/*
 * Models a user that is read from JSON through Json.NET (OptIn, so only JsonProperty members),
 * serialized as a DataContract, and stored as a LINQ to SQL table row. Members marked Column are
 * kept locally, with DbId as the database-generated key and _version as the row version. Stored
 * columns raise a changing notification before assigning and a changed notification after, so
 * listeners can see both states. Read-only members derive display values from these fields:
 * ShowName prefers Remark, the verification flags combine Verified with VerifiedType, and
 * BigProfileImageUrl rewrites the avatar path. The avatar image is attached after load through
 * SetProfileImageSource, with a resource fallback until then.
 */
using System;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Data.Linq.Mapping;
using System.Data.Linq;

using Newtonsoft.Json;

using Languages;
using Utils;

namespace TalbeVo.Model.JObjectDefine
{
    /// <summary>
    /// 用户信息
    /// </summary>
    [DataContract]
    [JsonObject(MemberSerialization.OptIn)]
    [TableAttribute]
    public class JUser : JItemBase
    {
        /// <summary>
        /// 用于显示的姓名的长度
        /// </summary>
        const int screenNameLength = 12;
        /// <summary>
        /// 用户UID
        /// </summary>
        private string _id;
        /// <summary>
        /// 微博昵称
        /// </summary>
        private string _screenName;
        /// <summary>
        /// 用户描述 
        /// </summary>
        private string _description;

        

        #region Image

        Utils.WeakReference<BitmapImage> bitmapImage;
        

        /// <summary>
        /// True only when an image has been set and the wrapper still reports it alive. A user that
        /// has never received SetProfileImageSource gives false.
        /// </summary>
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
                // Creates the empty wrapper on first read, so the checks after it need no null
                // test. Until an image is set, or once the wrapper no longer holds one, the
                // S_DefaultProfile resource is returned instead.
                if (bitmapImage == null)
                {
                    bitmapImage = new WeakReference<BitmapImage>(null);
                }
                if (bitmapImage.Target != null && bitmapImage.IsAlive)
                {
                    return bitmapImage.Target;
                }
                return (BitmapImage)Application.Current.Resources["S_DefaultProfile"];
            }
        }

        /// <summary>
        /// Attaches a loaded avatar. Raising ImageSource makes bound views re-read the getter
        /// above, which now returns this image; passing null sends the getter back to the default
        /// resource.
        /// </summary>
        public void SetProfileImageSource(BitmapImage img)
        {
            if (bitmapImage == null)
            {
                bitmapImage = new Utils.WeakReference<BitmapImage>(null);
            }
            bitmapImage.Target = img ;
            RaisePropertyChanged("ImageSource");
        }
        #endregion

        /// <summary>
        /// Bound to the JSON key idstr and stored as a column. Because it overrides the base Id,
        /// calls through JItemBase.Id reach this implementation.
        /// </summary>
        [JsonProperty("idstr")]
        [DataMember, Column ]
        public override string Id
        {
            get
            {
                return _id;
            }
            set
            {
                 RaisePropertyChanging("Id");                
                 _id = value;
                 RaisePropertyChanged("Id");
            }
        }

        /// <summary>
        /// Both display names pass ScreenName to ChineseWordHelper.GetString, with 9 here and 7 in
        /// DisplayName. They are computed on every read, not stored.
        /// </summary>
        public string DisplayNameNoImage
        {
            get
            {
                return ChineseWordHelper.GetString(ScreenName, 9);
            }
        }

        public string DisplayName
        {
            get
            {
                return ChineseWordHelper.GetString(ScreenName, 7);
            }
        }
        /// <summary>
        /// 微博昵称
        /// </summary>
        [JsonProperty("screen_name")]
        [DataMember, Column]
        public string ScreenName
        {
            get
            {
                return _screenName;
            }
            set
            {
                RaisePropertyChanging("ScreenName");
                _screenName = value;
                RaisePropertyChanged("ScreenName");
            }
        }

        /// <summary>
        /// 友好显示名称
        /// </summary>
        [JsonProperty("name")]
        [DataMember]
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// 省份编码 （参考省份编码表）
        /// </summary>
        [JsonProperty("province")]
        [DataMember]
        public string Province
        {
            get;
            set;
        }

        /// <summary>
        /// 城市编码 （参考城市编码表：
        /// http://open.weibo.com/wiki/%E5%9F%8E%E5%B8%82%E7%BC%96%E7%A0%81%E8%A1%A8：
        /// 城市编码表_V2）
        /// </summary>
        [JsonProperty("city")]
        [DataMember]
        public string City
        {
            get;
            set;
        }

        /// <summary>
        /// 地址
        /// </summary>
        [JsonProperty("location")]
        [DataMember]
        public string Location
        {
            get;
            set;
        }


        /// <summary>
        /// 用户描述 
        /// </summary>
        [JsonProperty("description")]
        [DataMember]
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
                RaisePropertyChanged("Description");
            }
        }

        /// <summary>
        /// 用户博客地址
        /// </summary>
        [JsonProperty("url")]
        [DataMember]
        public string Url
        {
            get;
            set;
        }

        /// <summary>
        /// A non-empty Remark wins: Remark "R1" with ScreenName "abc" gives "R1". A null or empty
        /// Remark falls back to ScreenName, and Remark's setter raises ShowName so bindings
        /// refresh.
        /// </summary>
        public string ShowName
        {
            get
            {
                if (!string.IsNullOrEmpty(Remark))
                {
                    return Remark;
                }
                return ScreenName;
            }
        }

        /// <summary>
        /// Replaces every "/50/" segment with "/180/", so a path ending in /50/x.jpg becomes
        /// /180/x.jpg. A null or empty ProfileImageUrl gives an empty string, and a URL without
        /// "/50/" comes back unchanged.
        /// </summary>
        public string BigProfileImageUrl
        {
            get
            {
                string url = ProfileImageUrl ;
                if (url != null && url.Length > 0)
                {
                    return url.Replace("/50/","/180/");
                }
                return "";
            }
        }

        /// <summary>
        /// 个性化域名
        /// </summary>
        [JsonProperty("domain")]
        [DataMember]
        public string Domain
        {
            get;
            set;
        }

        /// <summary>
        /// 性别,m--男，f--女,n--未知
        /// </summary>
        [JsonProperty("gender")]
        [DataMember]
        public string Gender
        {
            get;
            set;
        }

        /// <summary>
        /// 粉丝数
        /// </summary>
        [JsonProperty("followers_count")]         
        [DataMember]
        public int FollowersCount
        {
            get;
            set;
        }

        /// <summary>
        /// 关注数
        /// </summary>
        [DataMember]
        [JsonProperty("friends_count")]
        public int FriendsCount
        {
            get;
            set;
        }

        /// <summary>
        /// 微博数
        /// </summary>
        [JsonProperty("statuses_count")]        
        [DataMember]
        public int StatusesCount
        {
            get;
            set;
        }

        /// <summary>
        /// 收藏数
        /// </summary>
        [JsonProperty("favourites_count")]         
        [DataMember]
        public int FavouritesCount
        {
            get;
            set;
        }

        /// <summary>
        /// 用户创建（注册）时间
        /// </summary>
        [DataMember]
        [JsonProperty("created_at")]         
        public string CreatedAt
        {
            get;
            set;
        }
               
        /// <summary>
        /// 当前登录用户是否已关注该用户
        /// </summary>
        [JsonProperty("following")]          
        [DataMember]
        public bool Following
        {
            get;
            set;
        }
       
        /// <summary>
        /// 加V标示，是否微博认证用户
        /// </summary>
        [DataMember]
        [JsonProperty("verified")]         
        public bool Verified
        {
            get;
            set;
        }

        /// <summary>
        /// True for any Verified user, and also for the unverified types 200 and 220 that IsDaRen
        /// accepts.
        /// </summary>
        public bool IsIdentityVerified
        {
            get
            {
                return Verified || IsDaRen;
            }
        }

        /// <summary>
        /// A Verified user with type 0 counts as personal, and any other type counts as enterprise.
        /// For a verified user exactly one of these two is true; for an unverified user neither is.
        /// </summary>
        public bool IsPersonnalVerified
        {
            get
            {
                if (Verified && VerifiedType == VerifiedPersonalType)
                {
                    return true;
                }
                return false;
            }
        }

        public bool IsEnterpriseVerified
        {
            get
            {
                if (Verified && VerifiedType != VerifiedPersonalType)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// The type is checked only when Verified is false. Verified=false with type 220 gives
        /// true, while Verified=true with type 200 gives false and is reported by
        /// IsEnterpriseVerified instead.
        /// </summary>
        public bool IsDaRen
        {
            get
            {
                if (!Verified)
                {
                    if (VerifiedType == VerifiedDaRen || VerifiedType == normalWeiBoDaRen)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        //已经认证个人用户
        private const int VerifiedPersonalType = 0 ;
        //应用认证极客达人
        private const int VerifiedDaRen = 200 ;
        //普通微博达人
        private const int normalWeiBoDaRen = 220;

        /// <summary>
        /// 认证类型，｛0：个人认证，200：应用认证极客达人,220:普通微博达人｝
        /// </summary>
        [DataMember]
        [JsonProperty ("verified_type")]
        public int VerifiedType
        {
            get;
            set;
        }

        /// <summary>
        /// 认证原因（未知）
        /// </summary>
        [JsonProperty("verified_reason")]
        [DataMember]
        public string VerifiedReason
        {
            get;
            set;
        }

        /// <summary>
        /// 数据库中的主键
        /// </summary>
        [JsonIgnore]
        [Column(AutoSync = AutoSync.OnInsert, DbType = "INT NOT NULL Identity", CanBeNull = false, IsDbGenerated = true, IsPrimaryKey = true)]
        public int DbId
        {
            // Marked IsDbGenerated with AutoSync.OnInsert, so LINQ to SQL fills this key from the
            // database after an insert. JsonIgnore keeps it out of JSON.
            get
            {
                return _dbId;
            }
            set
            {
                RaisePropertyChanging("DbId");
                _dbId = value;
                RaisePropertyChanged("DbId");
            }
        }
        /// <summary>
        /// 数据库中的主键，本地存储
        /// </summary>
        [JsonIgnore]
        private int _dbId;  

        /// <summary>
        /// Stored as a column but never read from or written to JSON. It follows the same
        /// changing/changed pattern as the other columns.
        /// </summary>
        [JsonIgnore]
        [Column]
        public string GroupId
        {
            get
            {
                return _groupId;
            }
            set
            {
                RaisePropertyChanging("GroupId");
                _groupId = value;
                RaisePropertyChanged("GroupId");
            }
        }
        /// <summary>
        /// 分组所属id
        /// </summary>
        [JsonIgnore]
        private string _groupId;  

         /// <summary>
        /// 用户头像地址（中图），50×50像素 
        /// </summary>
        [DataMember]
        [JsonProperty("profile_image_url")]
        [Column]
        public string ProfileImageUrl
        {
            get
            {
                return _profileImageUrl;
            }
            set
            {
                RaisePropertyChanging("ProfileImageUrl");
                _profileImageUrl = value;
                RaisePropertyChanged("ProfileImageUrl");
            }
        }
        private string _profileImageUrl;
         
        
        /// <summary>
        /// 是否允许所有人给我发私信
        /// </summary>
        [Column]
        [JsonProperty("allow_all_act_msg")]
        public bool AllowAllAtMsg
        {
            // Read from the JSON key allow_all_act_msg and stored as a column. Unlike most of its
            // neighbours it has no DataMember, so DataContract serialization leaves it out.
            get
            {
                return _allowAllAtMsg;
            }
            set
            {
                RaisePropertyChanging("AllowAllAtMsg");
                _allowAllAtMsg = value;
                RaisePropertyChanged("AllowAllAtMsg");
            }
        }
        private bool _allowAllAtMsg;

        /// <summary>
        /// 该用户是否关注当前登录用户
        /// </summary>
        [DataMember]
        [JsonProperty("follow_me")]
        [Column]
        public bool IsFollowMe
        {
            get
            {
                return _isFollowMe;
            }
            set
            {
                RaisePropertyChanging("IsFollowMe");  
                _isFollowMe = value;
                RaisePropertyChanged("IsFollowMe");
            }
        }
        /// <summary>
        /// 该用户是否关注当前登录用户
        /// </summary>
        private bool _isFollowMe;

        /// <summary>
        /// Visible when either AllowAllAtMsg or IsFollowMe is true. It is computed on each read,
        /// and the setters of those two properties raise only their own names.
        /// </summary>
        public Visibility MsgIcoVisibility
        {
            get
            {
                if (AllowAllAtMsg || IsFollowMe)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        [Column]
        [JsonIgnore]
        public string GroupTag
        {
            get
            {
                return _groupTag;
            }
            set
            {
                RaisePropertyChanging("GroupTag");
                _groupTag = value;
                RaisePropertyChanged("GroupTag");
            }
        }
        /// <summary>
        /// 分组被显示的字母
        /// </summary>
        [JsonIgnore]
        private string _groupTag;

        /// <summary>
        /// 备注信息，在查询用户关系时提供此字段。
        /// </summary>
        [Column]
        [JsonProperty("remark")]
        public string Remark
        {
            get
            {
                return _remark;
            }
            set
            {
                RaisePropertyChanging("Remark");
                _remark = value;
                RaisePropertyChanged("Remark");
                RaisePropertyChanged("ShowName");
            }
        }
        /// <summary>
        /// 备注信息
        /// </summary>
        private string _remark;

        /// <summary>
        /// 姓名拼音
        /// </summary>
        [Column]
        public string Spelling
        {
            // Has no JsonProperty, so under OptIn it is never filled from an API response. It is
            // stored only as a local column.
            get
            {
                return _spelling;
            }
            set
            {
                RaisePropertyChanging("Spelling");
                _spelling = value;
                RaisePropertyChanged("Spelling");
            }
        }
        private string _spelling;

        /// <summary>
        /// 是否允许标识用户的地理位置
        /// </summary>
        [DataMember]
        [JsonProperty("geo_enabled")]         
        public bool GeoEnabled
        {
            get;
            set;
        }

        /// <summary>
        /// 用户最新一条微博信息字段 详细
        /// </summary>
        [JsonProperty("status")]
        public JStatus Status
        {
            // Has no Column or DataMember, so it lives only on the in-memory object and is not
            // saved with the row or by DataContract serialization.
            get;
            set;
        }
        /// <summary>
        /// 当前登录用户与该用户之间的方位
        /// </summary>
        [JsonProperty ("distance")]
        public string Distance
        {
            get;
            set;
        }

        /// <summary>
        /// 新微博提到我的时间
        /// </summary>

        [JsonProperty ("last_at")]
        public string LastAtTime
        {
            get;
            set;
        }


        /// <summary>
        /// 是否获取过关系
        /// </summary>
        public bool HasGetRelation { get; set; }


        /// <summary>
        /// 是否被选中
        /// </summary>
        private bool isSelected;
        /// <summary>
        /// Plain in-memory flag with no change notification and no JSON or column mapping.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
            }
        }

        /// <summary>
        /// 此用户是否关注了我
        /// </summary>
        private bool _isFollowedBy;
        /// <summary>
        /// In-memory relationship flag kept apart from the JSON-mapped IsFollowMe. Its setter
        /// notifies only its own name, as does IsFollowing's.
        /// </summary>
        public bool IsFollowedBy
        {
            get
            {
                return _isFollowedBy;
            }
            set
            {
                _isFollowedBy = value;
                RaisePropertyChanged("IsFollowedBy");
            }            
        }

        /// <summary>
        /// 此用户是否是我关注的
        /// </summary>
        private bool _isFollowing;
        public bool IsFollowing
        {
            get
            {
                return _isFollowing;
            }
            set
            {
                _isFollowing = value;
                RaisePropertyChanged("IsFollowing");
            }
        }

        /// <summary>
        /// 获得用户
        /// </summary>
        override public JUser GetUser()
        {
            // A user is its own user, whereas a status returns its User property.
            return this;
        }

#region 数据库字段定义

        /// <summary>
        /// LINQ to SQL version column. The database updates it on each write, and it is compared on
        /// update to detect a concurrent change to the row.
        /// </summary>
        [Column(IsVersion = true)]
        private Binary _version;

#endregion
    }
}
