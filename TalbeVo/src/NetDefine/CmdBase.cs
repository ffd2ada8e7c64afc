/*
 * Defines the request-parameter types the networking code fills in and the result types that XML
 * and JSON responses are read into. CmdBase holds the identity and token fields every request
 * shares. It can write its runtime type to isolated storage as XML and read it back, but reading
 * returns an object only for the seven message-sending subclasses. Each subclass adds its own
 * public fields, most of them strings that start empty, and serialization picks them up without
 * extra code. The result classes map element and property names through XmlSerializer and Json.NET
 * attributes. DraftItem wraps a stored request with a shortened preview of its text.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Windows;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.Shell;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System.Data.Linq.Mapping;

using System.Text.RegularExpressions;

using NetDefine;
using TalbeVo.Model;
using TalbeVo.Model.JObjectDefine;
using System.Security.Cryptography;


namespace NetDefine
{
    /// <summary>
    /// 错误类型定义
    /// </summary>
    public class EErrCode
    {
        /// <summary>
        /// The codes are strings compared as text, so leading zeros matter: NET_ERR404 is "0404"
        /// and does not equal "404", and XSUCCESS is the single character "0".
        /// </summary>
        public const String XPARAM_ERR = "021";                     // 参数错误
        public const String XSUCCESS = "0";                         // 成功
        public const String XINNER_LOGION_FAILED = "002";           // 内部登录失败
        public const String XAUTH_VERIFY = "003";                   // 校验授权失败
        public const String XAUTH_FAILED = "004";                   // 授权失败
        public const String NET_UNUSUAL = "005";                    // 网络异常
        public const String SERVER_ERR = "006";                     // 服务器错误
        public const String REQUEST_TIMEOUT = "007";                // 请求超时
        public const String INNER_ERROR = "008";                    // 客户端错误
		public const String USER_CANCLED = "009";					// 用户取消操作
        public const String NET_ERR404 = "0404";                    // 服务器错误
        public const String NET_ERR503 = "0503";                    // 服务器错误
    }

    /// <summary>
    /// 请求参数的基类
    /// </summary>
    public class CmdBase
    {
        /// <summary>
        /// 当前登录的用户ID
        /// </summary>
        public String userID { get; set; }
        /// <summary>
        /// 当前登录的GSID
        /// </summary>
        public String Gsid { get; set; }

        /// <summary>
        /// These fields start as empty strings rather than null, so code reading Length or
        /// concatenating them needs no null test; the userID and Gsid properties have no
        /// initializer and start null.
        /// </summary>
        public String acessToken = "";//授权信息
        public String accessTokenSecret = "";//授权机密信息
        /// <summary>
        /// Each of the seven types that Deserialize accepts sets its own tag here in its
        /// constructor, for example "message" for UploadMessage. Because this is a public field it
        /// is saved with the request, and on read XmlSerializer replaces the constructor value with
        /// the stored one.
        /// </summary>
        public String extension = "";//扩展信息 采用反射技术 通过extension 反射获取类型 执行相应逻辑
        public String _queueId = ""; //队列
        public String requestId = "";
        public String CptCode = ""; //是否是cpt数据
        public String Cpt = ""; //是否是cpt数据
        public String CptEntry = "";

        /// <summary>
        /// 序列化
        /// </summary>
        /// <returns></returns>
        public bool Serialize(String fileName)
        {
            // A null fileName throws here, before the handler below; an empty one returns false
            // without opening storage.
            if (fileName.Length == 0)
            {
                return false;
            }
            try
            {
                // The name is relative to the application's isolated store, and the store is
                // disposed when the using block ends.
                using (IsolatedStorageFile file = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // Deleting and then creating gives a fresh zero-length file, so a shorter new
                    // payload cannot leave bytes of an older, longer one at its end.
                    if (file.FileExists(fileName))
                    {
                        // 因为序列化被网络请求频繁调用，为防止出现问题，先删除再创建
                        file.DeleteFile(fileName);
                    }

                    using (IsolatedStorageFileStream myFileStream = file.CreateFile(fileName))
                    {
                        // The runtime type is used instead of CmdBase, so the public fields and
                        // properties of the concrete subclass are written and the root element is
                        // named after that subclass.
                        Type _type = this.GetType();

                        XmlSerializer serializer = new XmlSerializer(_type);

                        serializer.Serialize(myFileStream, this);
                    }
                }
            }
            catch(Exception e)
            {
                // Any storage or serialization failure is logged and reported as false, so callers
                // must check the result; the file may then be missing, or only partly written.
                Utils.Logger.Fatal("Exception in CmdBase::Serialize:" + e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 反序列化
        /// </summary>
        /// <returns></returns>
        public CmdBase Deserialize(String fileName)
        {
            CmdBase _resultObj = null;

            using (IsolatedStorageFile file = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // A missing file is not treated as an error: null comes back with nothing logged.
                if (!file.FileExists(fileName))
                {
                    return null;
                }

                try
                {
                    using (IsolatedStorageFileStream myFileStream = file.OpenFile(fileName, FileMode.Open))
                    {
                        // The serializer is built for the type of the instance this is called on,
                        // so the caller must use an instance of the subclass that wrote the file.
                        // A file written from UploadPic but read through an UploadMessage instance
                        // fails on its root element, and the catch returns null.
                        Type _type = this.GetType();

                        XmlSerializer serializer = new XmlSerializer(_type);

                        // A new object is produced; the instance used to call this method keeps
                        // its own field values.
                        object deSerialize = serializer.Deserialize(myFileStream);

                        // Only the seven subclasses that set extension in their constructors are
                        // accepted, and none of them derives from another, so the order of the
                        // tests does not change the outcome. Because the serializer uses the
                        // caller's own type, this succeeds in effect only when called on one of
                        // these seven types; a FriendTimeline, for example, ends in the else and
                        // yields null.
                        if (deSerialize != null && deSerialize is UploadMessage)
                        {
                            _resultObj = deSerialize as UploadMessage;
                        }
                        else if (deSerialize != null && deSerialize is UploadPic)
                        {
                            _resultObj = deSerialize as UploadPic;
                        }
                        else if (deSerialize != null && deSerialize is cmdSendTalnenex)
                        {
                            _resultObj = deSerialize as cmdSendTalnenex;
                        }
                        else if (deSerialize != null && deSerialize is cmdRepost)
                        {
                            _resultObj = deSerialize as cmdRepost;
                        }
                        else if (deSerialize != null && deSerialize is Reply_Comment)
                        {
                            _resultObj = deSerialize as Reply_Comment;
                        }
                        else if (deSerialize != null && deSerialize is RepostMessage)
                        {
                            _resultObj = deSerialize as RepostMessage;
                        }
                        else if (deSerialize != null && deSerialize is SendDirectMessage)
                        {
                            _resultObj = deSerialize as SendDirectMessage;
                        }
                        else
                        {
                            return null;
                        }
                    }
                }
                catch (Exception e)
                {
                    // Parse and I/O errors are logged and turned into null, the same value as a
                    // missing file or an unsupported type, so callers cannot tell these cases
                    // apart from the return value.
                    Utils.Logger.Fatal("Exception in CmdBase::Deserialize:" + e.Message);
                    return null;
                }
            }
            return _resultObj;
        }

        /// <summary>
        /// Same type rules as the file overload, but it reads from the stream's current position
        /// and neither rewinds nor disposes the stream, so the caller keeps ownership of it.
        /// </summary>
        public CmdBase Deserialize(System.IO.Stream _stream)
        {
            CmdBase _resultObj = null;

            using (IsolatedStorageFile file = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // A null, zero-length or unreadable stream gives null before any parsing is tried.
                if (_stream == null || 0 == _stream.Length || !_stream.CanRead)
                {
                    return null;
                }

                try
                {
                    Type _type = this.GetType();

                    XmlSerializer serializer = new XmlSerializer(_type);

                    // As in the file overload, the XML root must match this instance's runtime
                    // type, or the catch below returns null.
                    object deSerialize = serializer.Deserialize(_stream);

                    if (deSerialize != null && deSerialize is UploadMessage)
                    {
                        _resultObj = deSerialize as UploadMessage;
                    }
                    else if (deSerialize != null && deSerialize is UploadPic)
                    {
                        _resultObj = deSerialize as UploadPic;
                    }
                    else if (deSerialize != null && deSerialize is cmdSendTalnenex)
                    {
                        _resultObj = deSerialize as cmdSendTalnenex;
                    }
                    else if (deSerialize != null && deSerialize is cmdRepost)
                    {
                        _resultObj = deSerialize as cmdRepost;
                    }
                    else if (deSerialize != null && deSerialize is Reply_Comment)
                    {
                        _resultObj = deSerialize as Reply_Comment;
                    }
                    else if (deSerialize != null && deSerialize is RepostMessage)
                    {
                        _resultObj = deSerialize as RepostMessage;
                    }
                    else if (deSerialize != null && deSerialize is SendDirectMessage)
                    {
                        _resultObj = deSerialize as SendDirectMessage;
                    }
                    else
                    {
                        return null;
                    }
                }
                catch (Exception e)
                {
                    // The log text is the same as in the file overload, so the log alone does not
                    // show which overload failed.
                    Utils.Logger.Fatal("Exception in CmdBase::Deserialize:" + e.Message);
                    return null;
                }
            }
            return _resultObj;
        }
    }


    /// <summary>
    /// 上传手机信息接口
    /// </summary>
    public class UploadInfoArg : CmdBase
    {
        /// <summary>
        /// 渠道
        /// </summary>
        public String Agency { get; set; }
        /// <summary>
        /// 手机序列号
        /// </summary>
        public String Udid { get; set; }
        /// <summary>
        /// 手机类型
        /// </summary>
        public String MobileType { get; set; }

        /// <summary>
        /// 操作系统
        /// </summary>
        public String Os { get; set; }
    }

    /// <summary>
    /// 趋势是否关注
    /// </summary>
    public class IsTrendsFollowArg : CmdBase
    {
        public String TrendName { get; set; }

    }
    /// <summary>
    /// 查询消息开关接口
    /// </summary>
    public class PushCheckingArg : CmdBase
    {
        public String Gdid { set; get; }
    }


    /// <summary>
    /// 设置消息提醒接口
    /// </summary>
    public class PushSettingArg : CmdBase
    {
        public String Gdid { get; set; }
        public bool IsOpen { get; set; }
        public int Switch { get; set; }
        public String TimeZone { get; set; }
        public String StartTime { get; set; }
        public String EndTime { get; set; }
    }
    /// <summary>
    ///  注册消息服务接口
    /// </summary>
    public class PushSwitchUserArg : CmdBase
    {
        /// <summary>
        /// Both user ids start as "0" rather than empty or null, so a request that fills in only
        /// one of them still carries "0" for the other.
        /// </summary>
        public PushSwitchUserArg() : base()
        {
            LoginUid = "0";
            LogoutUid = "0";
        }
        public String LoginUid { get; set; }
        public String LogoutUid { get; set; }
        public String Gdid { get; set; }
    }

    /// <summary>
    /// 注册消息服务接口
    /// </summary>
    public class PushRegisterArg : CmdBase
    {
        public String Url { get; set; }
        public bool CanPush { get; set; }
    }


    /// <summary>
    /// 上传通讯录接口
    /// </summary>
    public class UploadVcardArg : CmdBase
    {
        public String VcardFilePath { get; set; }
    }

    public class VerifyCredential : CmdBase
    {
        public String name = "";
        public String password = "";
        public bool autoSave = false;
    }

    /// <summary>
    /// 微博id与MIp之间的转换
    /// </summary>
    public class InnerConvert : CmdBase
    {
        /// <summary>
        /// Starts null, unlike the string fields, so it must be checked before iterating; type and
        /// inbox both default to 1 and the two flags to false.
        /// </summary>
        public String[] mid = null;

        public bool isBase62 = false;

        public bool isBath = false;

        public int type = 1;

        public int inbox = 1;

    }

    /// <summary>
    /// 获取微博话题
    /// </summary>
    public class GetTrends : CmdBase
    {
        public String _user_id = "";
        public String _page = ""; //默认为1  返回结果的页码
        public String _count = ""; //默认为10  单个用户返回的话题个数
    }

    /// <summary>
    /// 关注话题
    /// </summary>
    public class FollowTrend : CmdBase
    {
        public String _trendName = "";
    }

    /// <summary>
    /// 取消关注的某一个话题
    /// </summary>
    public class DestoryTrend : CmdBase
    {
        public String _trendId = "";
    }

    /// <summary>
    /// Widget api 命令类(只在本项目之中可用应为采用了Hammock http 组件)
    /// </summary>
    public class WidgetCmd : CmdBase
    {
        public String url_short = ""; //短链接
    }

    #region 微博发送相关
    /// <summary>
    /// 网页端发送微博系列 统一继承
    /// </summary>
    public class UploadMessage : CmdBase
    {
        /// <summary>
        /// The constructor sets this to true. XmlSerializer runs that constructor and then applies
        /// the stored values, so a saved false survives a round trip.
        /// </summary>
        public bool IsVisible { get; set; }

        public String _poiID = "";
        public String _poiTitle = "";
        public String _status = ""; //正文，小于260个文字
        public String _ReplyId = ""; //回复
        public String _lat = "";
        public String _long = "";
        public String _annotations = "";//json格式 [{"type":"text"},{"type":"image"},{"type":"event"},etc]

        public UploadMessage()
        {
            extension = "message";
            IsVisible = true;
        }
    }

    /// <summary>
    /// 网页端发送图片微博请求
    /// </summary>
    public class UploadPic : CmdBase
    {
        public bool IsVisible { get; set; }

        public String _messageText = "";
        public String _lat = "";
        public String _long = "";
        public String _picPath = "";
        public String _poiID = "";
        public String _poiTitle = "";

        public UploadPic()
        {
            extension = "picmess";
            IsVisible = true;
        }
    }


    /// <summary>
    /// 网页端新版回复评论
    /// </summary>
    public class Reply_Comment : CmdBase
    {
        public String _blogID = "";//评论的微博id
        public String _commentText = "";//评论内容
        public String _cid = "";//被评论的评论Id
        public bool   _ifToOrg = false;
        public String _withoutMention = "";
        public bool _ifRepost = false;

        public Reply_Comment()
        {
            extension = "reply_comment";
        }
    }

    /// <summary>
    /// 微博发送
    /// </summary>
    public class RepostMessage : CmdBase
    {
        public String _blogID = "";
        public String _messageText = "";
        public String _isComment = ""; //是否评论  为0 转发

        public RepostMessage()
        {
            extension = "repost";
        }
    }

    /// <summary>
    /// 发送消息
    /// </summary>
    public class SendDirectMessage : CmdBase
    {
        public String _messageText = "";
        public String _userId = "";
        public String _screenName = "";

        public SendDirectMessage()
        {
            extension = "directmess";
        }
    }

    // 朋友微博
    public class FriendTimeline : CmdBase
    {
        public String _sinceID = ""; //返回ID比since_id大（比较新）的
        public String _maxID = ""; //返回ID小于或等于max_id的
        public String _count = ""; //单页返回的记录条数
        public String _page = ""; //返回结果的页码
        public String _baseApp = ""; //是否基于当前应用来获取数据
        public String _feature = ""; //是否首页热门 0 全部 1 原创
    }

    /// <summary>
    /// 关注一个用户
    /// </summary>
    public class FriendShip : CmdBase
    {
        public String _sourceId = "";
        public String _sourceScreenName = "";
        public String _userId = "";
        public String _screenName = "";
    }

    /// <summary>
    /// 获取与批量用户关系情况
    /// </summary>
    public class BatchFriendShip : CmdBase
    {
        /// <summary>
        /// All ids travel in this one string; this type does not fix the separator, so the caller
        /// joins them before sending.
        /// </summary>
        public String Ids = "";
    }

    /// <summary>
    /// 检测是否为互粉好友
    /// </summary>
    public class FriendExist : CmdBase
    {
        public String _userA = "";
        public String _userB = "";
    }

    /// <summary>
    /// 获取某人的粉丝 或是 关注列表
    /// </summary>
    public class GetFriends_Fans : CmdBase
    {
        public String _userId = "";
        public String _screenName = "";
        public String _cursor = "";//当前页码  can NULL
        public String _count = "";//每页返回的记录条数  can NULL
    }

    //收藏列表
    public class GetFavorite : CmdBase
    {
        public String _page = "";
    }

    /// <summary>
    /// 输入要转发的微博的MID
    /// </summary>
    public class BlogID : CmdBase
    {
        public String _blogID = "";
    }

    /// <summary>
    /// 获取未读消息
    /// </summary>
    public class GetUnreadMessage : CmdBase
    {
        public string Uid { get; set; }
    }

    #endregion

    /// <summary>
    /// 批量关注命令体 基类
    /// </summary>
    public class BatchCmd : CmdBase
    {
        /// <summary>
        /// idsArray is null until assigned, and isAuth starts true, unlike most flags in this file,
        /// which start false.
        /// </summary>
        public String[] idsArray = null;
        public bool isAuth = true;
    }

    /// <summary>
    /// 清除未读消息计数
    /// </summary>
    public class ResetCount : CmdBase
    {
        public String _name = "";
        public String _password = "";
        public String _type = "";
    }

    /// <summary>
    /// 获取推荐的历史热门用户
    /// </summary>
    public class HotUserCmd : CmdBase
    {
        /// <summary>
        /// Starts at the enum's zero value until a caller assigns it.
        /// </summary>
        public EUserCategory category;
    }

    // 其他接口

    /// <summary>
    /// 创建组
    /// </summary>
    public class CreateGroupCmd : CmdBase
    {
        public int action = 0;
        public String name = "";
        public String groupId = "";
    }

    /// <summary>
    /// @用户
    /// </summary>
    public class AtUsers : CmdBase
    {
        public String _keyword = "";
        public String _count = "";
        public String _type = "";
        /// <summary>
        /// _range is the only field here with a non-empty default; the others start empty.
        /// </summary>
        public String _range = "2";
    }

    /// <summary>
    /// 搜索用户 (按不同条件进行组合)
    /// </summary>
    public class SearchUser : CmdBase
    {
        public String _keyWord = "";
        public String _sNick = "";
        public String _sDomain = "";
        public String _sIntro = "";
        public String _province = "";
        public String _city = "";
        public String _gender = "";
        public String _comorsch = ""; //学校名
        public String _sort = ""; //排序方式
        public String _page = "";
        public String _count = "";
        public String _callBack = "";
        public String _base_app = "";
    }

    /// <summary>
    /// 搜索微博
    /// </summary>
    public class SearchMessage : CmdBase
    {
        public int _isTag = 0; //是否话题 0 正常 1 话题  null 正常
        public String _q = ""; //关键词 或是 话题名
        public String _filter_ori = ""; //可选 是否原创 0 全部 1 原创
        public String _filter_pic = "";//含图片的微博,0:全部微博,1:含图片的微博,2:不含图片的微博 有话题的时候不传
        public String _fuid = ""; //微博作者UID/topic话题页的UID
        public String _province = "";//地区,不传或传０表示全国
        public String _city = ""; //城市
        public String _starttime = ""; //UNIX时间戳
        public String _endtime = ""; //UNIX时间戳
        public String _page = ""; //返回结果的页码
        public String _count = "";  //单页显示数
        public String _needcount = ""; //是否需要返回total count 可选 0 不需要  否则 需要
        public String _base_app = "";
    }

    public class MentionCommentArg : CmdBase
    {
        public MentionCommentArg()
        {
            FilterByAuthor = 0;
            FilterBySource = 0;
        }
        public String SinceId { get; set; }//0 返回ID比since_id大（即比较新）的微博
        public String MaxId { get; set; }//0 返回ID小于或等于max_id的微博
        /// <summary>
        /// The constructor does not set Page or Count, so both stay 0 unless the caller assigns
        /// them.
        /// </summary>
        public int Page { get; set; }//返回结果的页码
        public int Count { get; set; }
        public int FilterByAuthor { get; set; }//作者筛选类型 0全部 1我关注的人 2陌生人
        public int FilterBySource { get; set; }//来源筛选类型 0 全部 1来自微博的评论 2来自微群的评论
    }

    /// <summary>
    /// 种类繁多的消息接口
    /// </summary>
    public class NormalMessages : CmdBase
    {
        public bool _isPined = false;
        public String _id = ""; //指定微博Id
        public String _sinceID = ""; //返回ID比since_id大（比较新）的
        public String _maxID = ""; //返回ID小于或等于max_id的
        public String _count = ""; //单页返回的记录条数
        public String _page = ""; //返回结果的页码
        public string _cursor = ""; //粉丝团id可以输入规定返回的页数
        public String _filter = ""; //微博过滤器 0xIF 0 原创 1 转发; 0x0F 0 普通微博 > 0 视频 1 音乐
        public String _feature = ""; //是否首页热门 0 全部 1 原创
        public String _baseApp = ""; //是否基于当前应用来获取数据
        public String _screenName = "";
        public String lat = ""; //地址信息
        public String lon = ""; //地址信息
    }

    /// <summary>
    /// 获取周边的POI信息
    /// </summary>
    public class SearchPOIArg : CmdBase
    {
        public string lat = "";
        public string lon = "";
        public string keyword = "";
        /// <summary>
        /// poi分类ID列表
        /// </summary>
        public string category = ""; 
        /// <summary>
        /// Paging defaults to the first page with 10 items per page unless the caller changes them.
        /// </summary>
        public int start = 1; //显示第几页
        public int count = 10; //指定每页显示多少个
    }

    /// <summary>
    /// 分享当前位置
    /// </summary>
    public class SharePositioCmd : CmdBase
    {
        public String IsShare { get; set; }
    }

    /// <summary>
    ///通讯录列表
    /// </summary>
    public class ContactListArg : CmdBase
    {
        /// <summary>
        /// Cursor has no initializer and starts at 0; PageSize defaults to 20.
        /// </summary>
        public int Cursor;//游标
        public int PageSize = 20;
    }

    /// <summary>
    /// 最新热门微博
    /// </summary>
    public class HotMessage : CmdBase
    {
        public String _gsid = ""; //官方id
        public String _picsize = ""; //头像大小可选 可选 omiddle 50X50 或是 osquare 180X180
        public String _page = "";
        public String _pagesize = "";
    }

    /// <summary>
    /// 通讯录好友列表
    /// </summary>
    public class ContactUsers : CmdBase
    {
        public String _count = ""; //分页，返回某个页下的结果集的条数 可选 50 必须在30和200之间 
        public String _cursor = ""; //字符串类型的游标，上一次请求返回的try_next_cursor，首次使用请传-1 
        public String _page = ""; //结果页码 改为从0开始 
    }

    /// <summary>
    /// 内部应用登录接口
    /// </summary>
    public class InnerLogin : CmdBase
    {
        /// <summary>
        /// 用户名
        /// </summary>
        public String _userName = "";
        /// <summary>
        /// 密码
        /// </summary>
        public String _passWord = "";
    }

    /// <summary>
    /// 用户发表的微博
    /// </summary>
    public class UserTimelineArg : CmdBase
    {
        public String Uid = "";
    }

    /// <summary>
    /// 用户分组接口
    /// </summary>
    public class MemberOfGroupArg : CmdBase
    {
        /// <summary>
        /// ListID has no initializer and starts null, while Count defaults to 20 and Cursor to -1.
        /// </summary>
        public String ListID;//通用模式时列表ID
        public int Count = 20;//每页条数
        public int Cursor = -1;
    }

    /// <summary>
    /// 修改备注
    /// </summary>
    public class UpdateRemarkArg : CmdBase
    {
        /// <summary>
        /// 备注
        /// </summary>
        public String Remark { get; set; }
        /// <summary>
        /// 用户ID
        /// </summary>
        public String Uid { get; set; }
    }

    /// <summary>
    /// 获取备注
    /// </summary>
    public class GetRemarkArg : CmdBase
    {
        /// <summary>
        /// 需要查询的昵称列表 以，分隔
        /// </summary>
        public String Uids { get; set; }
    }

    /// <summary>
    /// 举报
    /// </summary>
    public class SpamArg : CmdBase
    {
        /// <summary>
        /// The constructor fills both integer properties so they are not left at 0; a caller
        /// reporting something other than the default overwrites Type and Class_Id after
        /// construction.
        /// </summary>
        public SpamArg() : base()
        {
            Type = 4;
            Class_Id = 3;
        }
        /// <summary>
        /// 可开放平台检测 "samples":[{"Type": 欺诈信息bad：跳转链接指向信息不实,垃圾信息rubbish：跳转链接指向带有病毒木马等恶意程序的网站,不良信息evil：跳转链接指向引发性，暴力不良引导信息的网站}]
        /// </summary>
        public String Url { get; set; }
        /// <summary>
        /// 可开放平台检测
        /// </summary>
        public String Content { get; set; }
        /// <summary>
        /// 举报类型 4为举报微博1为举报用户
        /// </summary>
        public int Type { get; set; }
        /// <summary>
        /// 被举报对象id(微博id,评论id...等等在微博这里用rid)
        /// </summary>
        public String Rid { get; set; }
        /// <summary>
        /// 举报分类 默认为广告类型3
        /// </summary>
        public int Class_Id { get; set; }
    }

    /// <summary>
    /// 根据坐标进行逆地理编码
    /// </summary>
    public class GeoToAddressArg : CmdBase
    {
        /// <summary>
        /// 要查询的坐标 如: 116.322987,39.983424
        /// </summary>
        public String Coordinate { get; set; }
    }

    /// <summary>
    ///  请求附近的人列表的参数
    /// </summary> 
    public class NearByUserArg:CmdBase
    {
        /// <summary>
        /// None of the position or paging strings has an initializer, so all start null; the
        /// constructor sets only TrimStatus, to 0.
        /// </summary>
        public NearByUserArg():base()
        {
            TrimStatus = 0;
        }
        public String Lat { get; set; }
        public String Long { get; set; }
        public String Range { get; set; }
        public String Page { get; set; }
        public String Count { get; set; }
        public String StartTime { get; set; }
        public String EndTime { get; set; }
        public int TrimStatus { get; set; }
    }

    /// <summary>
    /// 应用统计接口
    /// </summary>
    public class StatisticInstallArg : CmdBase
    {
        /// <summary>
        /// AppInstall and VersionInstall have the same values as FirstInstall (0) and
        /// OverrideInstall (1), so comparisons cannot tell an alias from its original, and ToString
        /// on a shared value may return either name.
        /// </summary>
        public enum InstallType
        {
            FirstInstall,
            OverrideInstall,
            AppInstall = FirstInstall,
            VersionInstall = OverrideInstall
        };

        /// <summary>
        /// With no initializer this starts as FirstInstall, the zero value.
        /// </summary>
        public InstallType installType { get; set; }

    }

    /// <summary>
    /// 最终的微博发送请求包(主要是自动分发)
    /// </summary>
    public class cmdSendTalnenex : CmdBase
    {
        public String _content = ""; //内容
        public String _fileName = "";
        public String _filePath = "";
        public String _long = "";
        public String _lat = "";
        public String _poiid = "";
        public String _xid = "";
        public String _base = ""; // 2.0 发微博 其他是推广微博
        public String _hidden = ""; // 是否立即发布 (默认是true 立即发布true, 暂不发布 false)

        public cmdSendTalnenex()
        {
            extension = "sendTalnenex";
        }
    }
    
    /// <summary>
    /// 转发微博
    /// </summary>
    public class cmdRepost : CmdBase
    {
        public String _id = ""; //微博 id
        public String _mbloguid = "";  //微博用户id
        public String _rtreason = ""; //转发理由
        public String _content = ""; //内容
        public String _cmt = ""; //是否允许评论
        public String _long = "";
        public String _lat = "";
        public String _base = ""; // 2.0 发微博 其他是推广微博
        public String _ua = "";//user agent

        public cmdRepost()
        {
            extension = "repostTalnenex";
        }
    }
    /// <summary>
    ///  设置个人资料
    /// </summary>
    public class ModifyUser : CmdBase
    {
        public String _userId = "";//用户UID
        public String _gsId = "";// android 新增参数
        public String _nick = "";//昵称
        public String _intro = "";//简介
        public String _gender = "";//性别
        public String _domain = "";//个性域名
        public String _realname = "";//真实姓名
        public String _province = "";//所在地省
        public String _city = "";//所在地市
        public String _email = "";//邮箱
        public String _qq = "";//QQ
        public String _msn = "";//MSN
        public String _blog = "";//博客
        public String _birth = "";//生日
        public String _portraitPath = "";
        public String _rename = "";
        /// <summary>
        /// _lang is the only field in this class with a non-empty default, "zh-cn".
        /// </summary>
        public String _lang = "zh-cn";
    }

    /// <summary>
    /// 激活用户
    /// </summary>
    public class AccountActivateArg : CmdBase
    {
        public String _nickname = "";
        public String _gender = "";
        public String _province = "";
        public String _city = "";
        public String _email = "";
        public String _birth = "";
        public String _userId = "";
        public String _gsid = "";
    }

    /// <summary>
    /// 上传头像接口
    /// </summary>
    public class UploadProfileImageArg : CmdBase
    {
        public String PortraitPath = "";
    }

    /// <summary>
    /// 组 
    /// </summary>
    public class GroupAct : CmdBase
    {
        /// <summary>
        /// This userId field is separate from the inherited userID property. C# and XML names are
        /// case-sensitive, so the two names differ only by case yet are serialized as distinct
        /// elements.
        /// </summary>
        public String userId = ""; //用户 id
        public String groupid = "";//组id
    }

    /// <summary>
    /// 批量添加关注用户至指定群组接口
    /// </summary>
    public class AddUserGroupBatchArg : CmdBase
    {
        /// <summary>
        /// 需要添加的用户ID 最多20个 以英文逗号分隔
        /// </summary>
        public String Uids = "";
        /// <summary>
        /// 组ID
        /// </summary>
        public String GroupID = "";
    }
    /// <summary>
    ///  带page 和 count 的命令基类
    /// </summary> 
    public class CoutParam : CmdBase
    {
        public String _count = "";
        public String _page = "";
    }

    // 内部接口
    /// <summary>
    /// 获取个人资料
    /// </summary>
    public class GetUserInfoInner : CmdBase
    {
        public String _userId = "";
        public String _nick = "";
        public String _mobile = "";
    }

    ///短链接与长链接之前转换
    public class UrlConvert : CmdBase
    {
        /// <summary>
        /// Null until assigned, so it must be checked before iterating.
        /// </summary>
        public String[] longUrls = null;
    }

    /// <summary>
    /// 获取地图所需图片url
    /// </summary>
    public class GetMapImage : CmdBase
    {
        public String _centerCoordinates = ""; //地图的中心点坐标 目前暂时是以火星坐标为准
        public String _city = ""; //中心点城市名字     
        public String _coordinates = "";  //点的坐标集合(以分号分隔) 目前暂时只支持火星坐标       
        public String _names = "";    //点的坐标的集合(以分号分隔)

        public String _size = ""; //图片大小 目前只支持 300x300

        public String _imgFormat = ""; //图片格式 png 和 gig
        public String _zoom = ""; //放大缩略级别 默认的是15 1-18
        public String _px = ""; //中心点相对于图片的偏移量
        public String _py = "";//中心点相对于图片的偏移量
        public String _icons = ""; //图标集合
        public String _font = ""; //字体大小
        public String _lines = ""; //线段参数
        public String _scale = ""; //地图比例尺
        public String _traffic = ""; //路况信息图层   0或者不传 则不显示路况   大于0显示
        public String _polygons = ""; //多边形参数
    }

    public class WeiPanUpload : CmdBase
    {

        public String _fileName = "";

        /// <summary>
        /// _renameOrOverite and _partNum have no initializer and start as false and 0.
        /// </summary>
        public bool _renameOrOverite;

        public String _size = "";

        public String _uploadKey = "";

        public String _md5 = "";

        public int _partNum;

        public bool _ifMerge = false;

        public String _parts = "";

        public String _fileMd5 = "";

        /// <summary>
        /// Holds a stream reference alongside the string fields; this class never opens or closes
        /// it.
        /// </summary>
        public System.IO.Stream _stream = null;

        public String _receiver_uid = "";

        public WeiPanUpload()
            : base()
        {
        }
    }
    public class WeiPanGetUrl : CmdBase
    {
        public String fID = "";
    }
    public class QueryMid : CmdBase
    {
        /// <summary>
        /// _ids stays null until assigned.
        /// </summary>
        public String[] _ids = null;

        public String _type = "";
    }

    /// <summary>
    /// 获取地图所需的图片URL
    /// </summary>
    public class GetMapImageInner : CmdBase
    {
        public String _xy = "";
        /// <summary>
        /// _r1 defaults to "0" while _xy starts empty.
        /// </summary>
        public String _r1 = "0";
    }

    public class GetNotificationByAppArg : CmdBase
    {
        /// <summary>
        /// Page starts at 1 and Count at 20, while AppKey62 stays null until set.
        /// </summary>
        public GetNotificationByAppArg()
        {
            Page = 1;
            Count = 20;
        }
        public String AppKey62 { get; set; }
        public int Page { get; set; }
        public int Count { get; set; }
    }
   
    /// <summary>
    /// 消息提醒
    /// </summary>
    public class PushCmd : CmdBase
    {
        public String _uri = "";
        public String _userid = ""; //用户 id
        public String _switch = "";
        public String startTime = "";
        public String endTime = "";

    }

    /// <summary>
    /// 更多应用的命令基类
    /// </summary>
    public class ListCmd : CmdBase
    {
        public String _depart = ""; //部门id 有则 传，没有 不传 
        public String _class = ""; //分类 id 有则 传，没有 不传 
        public String _page = ""; //页码
        public String _pagesize = ""; //条数
    }

    // 消息类型命令基类
    public class DealID : CmdBase
    {
        public String _uid = ""; //消息接收人uid
        public String _msgId = "";//消息id
    }

    /// <summary>
    /// 发送消息命令类
    /// </summary>
    public class SendMsg : CmdBase
    {
        public String uid = ""; //接受者ID
        public String screenName = "";
        public String _content = ""; //消息内容
        public String _fid = ""; //URL 可选 附件路径
    }

    /// <summary>
    /// 获取分组列表
    /// </summary>
    public class GroupListArg : CmdBase
    {
        public GroupListArg()
        {
            // Mode defaults to "all"; UID stays null and IsGetFeed false until set.
            Mode = "all";
        }
        public String UID { get; set; }
        public String Mode { get; set; }
        /// <summary>
        /// 是否请求分组信息流
        /// </summary>
        public bool IsGetFeed { get; set; }
    }
}

namespace NetDefine
{
    /// <summary>
    /// Read from XML with an rss root that holds mobile and status children. status must be a valid
    /// XML boolean such as true, false, 1 or 0, or deserialization throws.
    /// </summary>
    [XmlRoot("rss")]
    public class PhoneStatus
    {
        [XmlElement("mobile")]
        public string PhoneNumber { get; set; }

        [XmlElement("status")]
        public bool IsBinded { get; set; }
    }
    /// <summary>
    /// 内部平台返回的结果之一
    /// </summary>
    [XmlRoot("rss")]
    public class InnerResult
    {
        /// <summary>
        /// The result element must parse as an integer, or deserialization throws; msg is copied as
        /// text.
        /// </summary>
        [XmlElement("result")]
        public int Result
        {
            get;
            set;
        }
        [XmlElement("msg")]
        public String Msg
        {
            get;
            set;
        }
    }
    /// <summary>
    /// Because XmlElement sits on an array, the count elements lie directly under the counts root
    /// with no wrapper element, and each one becomes one entry.
    /// </summary>
    [XmlRoot("counts")]
    public class Counts
    {
        [XmlElement("count")]
        public Count[] Count
        {
            get;
            set;
        }
    }
    /// <summary>
    /// Id, Comments and Rt are kept as strings, so no numbers are parsed on read.
    /// </summary>
    public class Count
    {
        [XmlElement("id")]
        public String Id
        {
            get;
            set;
        }
        [XmlElement("comments")]
        public String Comments
        {
            get;
            set;
        }
        [XmlElement("rt")]
        public String Rt
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Maps a JSON error body through Json.NET, reading the annotations property into a captcha
    /// object.
    /// </summary>
    public class ErrorRes
    {
        [JsonProperty("errno")]
        public string ErrCode { get; set; }

        [JsonProperty("errmsg")]
        public string ErrInfo { get; set; }

        [JsonProperty("errurl")]
        public string ErrUrl { get; set; }

        [JsonProperty("annotations")]
        public JCaptcha Captcha { get; set; }

        /// <summary>
        /// Worked out on each read from ErrInfo as the text before its first colon, so "123:bad"
        /// gives "123". With no colon, or with ErrInfo null or empty, it gives an empty string.
        /// </summary>
        public string InnErrcode
        {
            get
            {
                string innerErrcode = "";
                if (!String.IsNullOrEmpty(ErrInfo))
                {
                    int index = ErrInfo.IndexOf(":");
                    if (-1 != index)
                    {
                        innerErrcode = ErrInfo.Substring(0, index);
                    }
                }

                return innerErrcode;
            }
        }

    }
    /// <summary>
    /// 内部平台返回的错误信息
    /// </summary>
    [XmlRoot("rss")]
    public class InnErrorRes
    {
        /// <summary>
        /// The XML form of an error, with errno and errmsg under an rss root, both kept as text.
        /// </summary>
        [XmlElement("errno")]
        public String ErrNo
        {
            get;
            set;
        }
        [XmlElement("errmsg")]
        public String ErrMsg
        {
            get;
            set;
        }
    }

    /// <summary>
    /// wapsite的返回结果
    /// </summary>
    [XmlRoot("result")]
    public class Result
    {
        /// <summary>
        /// XmlText takes the whole text content of the result element, so a body of
        /// &lt;result&gt;x&lt;/result&gt; yields "x".
        /// </summary>
        [XmlText]
        public String ResultValue
        {
            get;
            set;
        }
    }

    //@好友相关
    public class RecentAtUser
    {
        public string ScreenName { get; set; }

        public string Remark { get; set; }
    }

    /// <summary>
    /// 从内部平台获取的查询登录信息  复制 android
    /// </summary>
    public class ReturnID
    {
        public String ID
        {
            get;
            set;
        }
    }


    /// <summary>
    /// 搜索历史
    /// </summary>
    public class SearchHistory : Hammock.Model.PropertyChangedBase
    {
        /// <summary>
        /// Each entry is written as its own Keywords element, with no wrapping element.
        /// </summary>
        [XmlElement]
        public List<String> Keywords;

        public SearchHistory()
            : base()
        {
            // The list is created here, so a new history is empty rather than null.
            Keywords = new List<String>();
        }
    }

    /// <summary>
    /// Expects a result root holding one url element with url_short, url_long and type children.
    /// </summary>
    [XmlRoot("result")]
    public class UrlConvertStoL
    {
        [XmlElement("url")]
        public urlConver urlInfo { get; set; }
    }

    public class urlConver
    {
        [XmlElement("url_short")]
        public string shortUrl { get; set; }
        [XmlElement("url_long")]
        public string longUrl { get; set; }
        [XmlElement("type")]
        public string type { get; set; }
    }

    [XmlRoot("shorturl")]
    public class UrlConvertLtoS
    {
        /// <summary>
        /// Takes the short URL as the text content of the shorturl root.
        /// </summary>
        [XmlText]
        public string shortUrl { get; set; }
    }

    [XmlRoot("rss")]
    public class GetVersionRes
    {
        /// <summary>
        /// All values, the version and md5 included, are kept as text; nothing here parses or
        /// compares them.
        /// </summary>
        [XmlElement("version")]
        public String Version
        {
            get;
            set;
        }
        [XmlElement("download")]
        public String Download
        {
            get;
            set;
        }

        [XmlElement("wapurl")]
        public String Wapurl
        {
            get;
            set;
        }

        [XmlElement("md5")]
        public String Md5
        {
            get;
            set;
        }
        [XmlElement("desc")]
        public String Desc
        {
            get;
            set;
        }
        [XmlElement("changedate")]
        public String Changedate
        {
            get;
            set;
        }

    }

    [XmlRoot("geoResult")]
    public class GetMapImageRes
    {
        [XmlElement("url")]
        public String Url
        {
            get;
            set;
        }
    }




    //草稿箱 项
    public class DraftItem
    {
        /// <summary>
        /// Kept as CmdBase, so callers cast to the subclass they expect.
        /// </summary>
        public CmdBase data;//原始数据

        /// <summary>
        /// Holds the full text; only the getter below shortens it.
        /// </summary>
        private string _text = "";

        /// <summary>
        /// 微博原文
        /// </summary>
        public string text
        {
            get
            {
                // Each character is tested on its own against the CJK ideographs from U+4E00 to
                // U+9FA5, and a new Regex is built on every read of text.
                Regex regexCh = new Regex("[\u4e00-\u9fa5]",
                            RegexOptions.IgnoreCase);
                int _ws = 0;
                int _index = 0;
                // Ideographs, uppercase letters and lowercase m and w weigh 2, every other
                // character weighs 1, and _ws keeps the running total.
                for (int i = 0; i < _text.Length; i++)
                {
                    if (regexCh.IsMatch(_text[i].ToString()))
                    {
                        _ws += 2;
                    }
                    else
                    {
                        if (char.IsUpper(_text[i]))
                        {
                            _ws += 2;
                        }
                        else
                        {
                            if (_text[i] == 'm'
                                || _text[i] == 'w')
                            {
                                _ws += 2;
                            }
                            else
                            {
                                _ws++;
                            }
                        }
                    }

                    // Each step adds 1 or 2, so the total cannot jump from 28 or less past 30; any
                    // text weighing more than 28 sets _index at least once, and _index ends at the
                    // last character where the total was 29 or 30.
                    if (_ws == 29 || _ws == 30)
                    {
                        _index = i;
                    }
                }

                // A total of exactly 30 means the final character brought it to 30, so _index is
                // the last index and the whole text is returned.
                if (_ws == 30)
                {
                    return _text.Substring(0, _index + 1);
                }

                // Totals of 29, or above 30, are cut before _index and get "..." added. For
                // example, 16 ideographs weigh 32 and _index is 14, where the total reached 30, so
                // the first 14 ideographs plus "..." are returned; 29 lowercase a characters give
                // the first 28 plus "...".
                if (_ws > 28)
                {
                    return _text.Substring(0, _index) + "...";
                }

                // A total of 28 or less, empty text included, is returned unchanged.
                return _text;
            }
            set
            {
                _text = value;
            }
        }

        /// <summary>
        /// 创建时间
        /// </summary>
        public String creatTime { get; set; }
    }
    [XmlRoot("BrowserData")]
    public class BrowserData
    {
        /// <summary>
        /// Index is written under an element named URI, and each NavigateData entry becomes its own
        /// NavigateUri element.
        /// </summary>
        [XmlElement("URI")]
        public int Index
        { get; set; }
        [XmlElement("NavigateUri")]
        public List<string> NavigateData
        {
            get;
            set;
        }
        /// <summary>
        /// Index starts at -1, and the list starts empty and non-null.
        /// </summary>
        public BrowserData()
        {
            Index = -1;
            NavigateData = new List<string>(0);
        }
    }
}
