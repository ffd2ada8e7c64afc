/*
 * Defines the enums shared by networking and app code: request kinds, response formats, exit
 * reasons, and file, upload and send states. Most enums list a few base members and then alias
 * members that reuse those values, so one number can carry many names. Aliases compare equal, a
 * switch may use only one name per value, and ToString on such a value may return any of its
 * names.
 */
using System;

namespace NetDefine
{
    /// <summary>
    /// Base members occupy three separate ranges: 1 to 71 for auxiliary requests, 1000 to 1048 for
    /// timeline, user, group and other requests, and 2000 to 2005 for list types, so a value in one
    /// block never equals one in another.
    /// </summary>
    public enum ServiceType
    {
		/// <summary>
		/// Takes the implicit value 0, the default of an unset ServiceType; None and NullRequest
		/// below alias it.
		/// </summary>
		NULL_TYPE,
		////////////////////////////////////////////////////
		// 0. 辅助类 /////////////////////////////////////////
		//取表情列表
		GET_EMOTIONS = 1,
		//用户验证授权
		VERIFY_CREDENTIALS = 2,
		//绑定手机
		PUSH_INSTALL = 3,
		//更换手机
		PUSH_CHANGE = 4,
		//查询手机已绑定微博账号
		PUSH_CHECK = 5,
		//从推送服务器登陆
		INN_LOGIN = 6,
		//注册手机到推送服务器
		PUSH_REGISTER = 7,
		//切换账号
		PUSH_SWITCHUSER = 8,
		//修改手机绑定
		PUSH_MODIFY = 9,
		//查询手机推送功能是否开启
		PUSH_ISWORKING = 10,
		//检测手机是否绑定
		ISMOBILEBINDED = 11,
		//检测是否关注了乐讯话题
		ISTRENDSFOLLOWED = 12,
		//垃圾邮件举报
		SPAM = 13,
		//账号激活
		ACCOUNT_ACTIVATE = 14,
		//设置备注
		UPDATE_REMARK = 15,
		//获取备注
		GET_REMARKBATCH = 16,
		//geo位置转变为str地址
		GEOTOADDRESS = 17,
		//根据微博ID获取单条微博内容
		GET_MESSAGE_BYID = 18,
		//发表微博
		UPLOAD_MESSAGE = 19,
		//上传图片微博
		UPLOAD_MESSAGE_PIC = 20,
		//转发一条微博消息
		REPOST_MESSAGE = 21,
		//评论一条微博消息
		COMMENT_MESSAGE = 22,
		//回复评论
		REPLY_COMMENT = 23,
		//获取提醒总数
		GET_UNREAD_MESSAGE = 24,
		//转发GiftWrap微博消息
		REPOST_TIMELINE = 25,
		//转发原微博（非礼物微博）
		REPOST_ORG_TIMELINE = 26,
		//发私信
		SEND_DIRECT_MESSAGE = 27,
		//批量删除私信
		BATCH_DELETE_DIRECT_MESSAGE = 28,
		//批量转评统计数
		COMMENT_FOWARD_COUNT = 29,
		//返回用户信息
		GET_USER_INFO = 30,
		//收藏微博
		ADD_FAVORITE = 31,
		//取消收藏
		CANCLE_FAVORITE = 32,
		//返回收藏列表
		GET_FAVORITES = 33,
		//清除新微博数
		RESET_COUNT = 34,
		//长链接转短链接
		URL_L_TO_S = 35,
		//添加用户好友关系
		FRIENDSHIP_CREATE = 36,
		//删除用户好友关系
		FRIENDSHIP_DESDROY = 37,
		//移除粉丝
		DESTORY_FANS = 38,
		//加入黑名单
		ADD_TO_BLACKLIST = 39,
		//取消加入黑名单
		REMOVE_FROM_BLACKLIST = 40,
		//获取黑名单列表
		GET_BLACKLIST = 41,
		//黑名单是否存在
		BLACKLIST_EXIST = 42,
		//批量获取好友关系
		FRIENDSHIP_SHOWBATCH = 43,
		//搜索用户
		SEARCH_USER = 44,
		//@联想用户
		AT_USERS = 45,
		//搜索微博(关键词搜索)
		SEARCH__MESSAGE_STATUSES = 46,
		//删除微博
		DELETE_BLOG = 47,
		//删除评论
		DELETE_COMMENT = 48,
		//消息箱联系人(有新微博)列表
		MESSAGE_CONTACT_USERS = 49,
		//获取自由行微博
		FREE_LOOK_OPEN = 50,
		//日热门转发榜
		DAILYHOT_REPOST_OPEN = 51,
		//周热门转发榜
		WEEKLYHOT_REPOST_OPEN = 52,
		//日热门评论榜
		DAILYHOT_COMMENT_OPEN = 53,
		//周热门评论榜
		WEEKLYHOT_COMMENT_OPEN = 54,
		//名人堂列表
		FAMOUS_POPULACE_LIST = 55,
		//附近微博
		NEARBYTIMELINE = 56,
		//获取附近地址列表
		NEARYBYUSER = 57,
		//话题小时榜
		HOURLYHOT_TRENDS_OPEN = 58,
		//话题日榜
		DAILYHOT_TRENDS_OPEN = 59,
		//话题周榜
		WEEKLYHOT_TRENDS_OPEN = 60,
		//获取地图图片
		GET_MAP_IMAGE = 61,
		//获取话题热词
		GET_TRENDS = 62,
		//关注话题
		FOLLOW_TREND = 63,
		//取消关注话题
		DESTORY_TRENDS = 64,
		//span数字ID转base62
		INNERID_TO_OPEN = 65,
		//base62字符ID转数字ID
		QUERY_MID = 66,
		//关注热门用户
		HOT_USER = 67,
		//聚合窗口获取信息 Create by 2011-03-09
		WIDGET_INFO = 68,
		//获取短链URL信息 Create by 2011-03-10
		GET_SHORTURLINFO = 69,
		//收到私信 Create by 2011-03-17
		DIRECT_MESSAGES = 70,
		//已发送私信 Create by 2011-03-17
		DIRECT_MESSAGES_SENT = 71,

        

		///////////////////////////////////////////////////////
		// 1. 微博类 ////////////////////////////////////////////
		//最新微博
		FRIENDS_TIMELINE = 1000,
		//分组时间轴
		GROUP_TIMElINE = 1001,
		//我的@动态
		MENTIONS = 1002,
		//评论时间轴
		COMMENTS_TIMELINE = 1003,
		//我发出的评论
		COMMENTS_BYME = 1004,
		//我收到评论
		COMMENTS_TOME = 1005,
		//评论详情24小时内
		COMMENTS_BYID = 1006,
		//评论详情24小时内无废话评论
		COMMENTS_BYID_ORG = 1007,
		//获取评论中@mention回复列表Create by 2011-03-17
		COMMENTS_MENTION = 1008,
		//微博列表
		USER_TIMELINE = 1009,
		//转发
		REPOST_BY_ME = 1010,



		////////////////////////////////////////////////////////
		// 2. 用户类 ////////////////////////////////////////////
		//获取用户好友列表
		GET_FRIENDS = 1011,
		//获取用户粉丝列表
		GET_FANS = 1012,
		//获取分类推荐用户列表
		GET_HOT_CATEGORY = 1013,
		//获取私信往来内容
		MESSAGES_WITH =1014,
		//更改用户资料
		MODIFY_USERINFO=1015,
		//上传头像
		UPLOADPROFILEIMAGE = 1016,

		////////////////////////////////////////////////////////
		// 3. 群组类 ////////////////////////////////////////////
		//列出群组列表
		GROUP_LIST = 1017,
		//获取一个群组成员列表
		GET_USER_GROUP = 1018,
		//添加用户到群组
		ADD_USER_GROUP = 1019,
		//移除用户组
		REMOVE_USER_GROUP = 1020,
		//修改分组资料
		EDIT_GROUP = 1021,
		//创建群组
		CREATE_GROUP = 1022,
		//删除群组
		DESTROY_GROUP = 1023,
		//获取分组微博
		GET_FRIENDSOFGROUP = 1024,
		//获取全部分组微博
		GET_ALL_FRIENDSOFGROUP = 1025,
		//获取好友和分组
		GET_GROUPANDFRIENDS = 1026,

		////////////////////////////////////////////////////////
		// 4. 其他类 ////////////////////////////////////////////
		//获取最新版本
		GET_VERSION = 1027,
		// 获取搜索主题和头像地址
		GET_SEARCH_ICON = 1028,
		// 日志上传
		DEAL_LOG = 1029,
		// 上滑获取微博
		MSG_BY_SINCEID = 1030,
		// 删除联系人消息
		DElETE_CONTACT_MESSAGE = 1031,
		//删除一条消息
		DELETE_SINGLE_MESSAGE = 1032,
		// webbrowser异常共享
		SERVER_SHARE = 1033,
		// 发表私信
		SEND_MESSAGE = 1034,
		//获取验证码
		GET_CAPTCHA = 1035,
		//签到
		GETPOIBYGEO=1036,
		//前台获取通知
		GET_NOTIFICATIONS = 1037,
		//获取应用列表
		GET_NOTIFICATIONS_APPLIST = 1038,
		// 根据应用获取通知
		GET_NOTIFICATIONS_BYAPP = 1039,
		
		//位置后台分享
		SHARE_POSITION = 1040,
		//上传名片
		UPLOAD_VCARD = 1041,
		//获取通讯录 
		GET_CONTACTS = 1042,
		//信息文件上传
		UPLOAD_INFO = 1043,
		//图片初始化
		UPLOAD_INIT = 1044,
		//分片上传
		UPLOAD_CHUNK = 1045,
		//合并图片
		UPLOAD_MERGE = 1046,
		//整张图片上传
		UPLOAD_WHOLE = 1047,
		//新图轮上传
		GET_ATTACHMENT_URL = 1048,

		////////////////////////////////////////////////////////
		// 应用(004)中使用的名称，对应上面的服务类型 ///////////////////
		SERVICE_EMOTION = GET_EMOTIONS,
		/// <summary>
		/// Each member from here on is an alias carrying a base member's number, e.g. eInnerLogSrv
		/// equals INN_LOGIN (6), so the two are interchangeable in comparisons and casts.
		/// </summary>
		eInnerLogSrv = INN_LOGIN,
		PushCreate = PUSH_REGISTER,
		PushSwitchUser = PUSH_SWITCHUSER,
		PushModifySetting = PUSH_MODIFY,
		PushCheck = PUSH_ISWORKING,
		IsMobileBinded = ISMOBILEBINDED,
		Spam = SPAM,
		AccountActivate = ACCOUNT_ACTIVATE,
		UpdateRemark = UPDATE_REMARK,
		REMARK_GET_BATCH = GET_REMARKBATCH,
		GeoToAddress = GEOTOADDRESS,
		UploadMessageLocation = UPLOAD_MESSAGE,
		UploadPicLocation = UPLOAD_MESSAGE_PIC,
		Repost = REPOST_MESSAGE,
		CommentOnBlog = COMMENT_MESSAGE,
		ReplyComment = REPLY_COMMENT,
		/// <summary>
		/// NS_REPOST and RepostTimeLine both equal 25, while NS_RETWEETED_REPOST equals 26, so the
		/// two repost kinds stay distinct.
		/// </summary>
		NS_REPOST = REPOST_TIMELINE,
		RepostTimeLine = REPOST_TIMELINE,
		NS_RETWEETED_REPOST = REPOST_ORG_TIMELINE,
		Http_SNS_Timeline_Array_Count = COMMENT_FOWARD_COUNT,
		/// <summary>
		/// Five names here equal GET_USER_INFO (30); a switch can carry only one of them as a case
		/// label, since duplicate constant labels do not compile.
		/// </summary>
		SERVICE_SHOW_USER = GET_USER_INFO,
		USERSHOW = GET_USER_INFO,
		FriendShip = GET_USER_INFO,
		NS_SHOW_USER_CARD = GET_USER_INFO,
		SERVICE_USER_PROFILE = GET_USER_INFO,
		Favorite = ADD_FAVORITE,
		NS_FAVORITE_A_BLOG = ADD_FAVORITE,
		CancelFavorite = CANCLE_FAVORITE,
		SERVICE_STATUS_FAVORITE_DELETE = CANCLE_FAVORITE,
		NS_CANCEL_FAVORITE = CANCLE_FAVORITE,
		SERVICE_STATUS_FAVORITE_SHOW = GET_FAVORITES,
		FAVORITES = GET_FAVORITES,
		API_S_GET_FAVO = GET_FAVORITES,
		REFAVORITE_ACTION = GET_FAVORITES,
		UrlShorten = URL_L_TO_S,
		FriendshipFollow = FRIENDSHIP_CREATE,
		eAddFriendShipSrv = FRIENDSHIP_CREATE,
		FriendshipUnfollow = FRIENDSHIP_DESDROY,
		FOLLOERESDESTORY = DESTORY_FANS,
		FRIENDSHIPS_BLOCKING_CREATE = ADD_TO_BLACKLIST,
		FRIENDSHIPS_BLOCKING_DESTROY = REMOVE_FROM_BLACKLIST,
		Unblock = REMOVE_FROM_BLACKLIST,
		BlacklistList = GET_BLACKLIST,
		FRENDSHIP_SHOW_BATCH = FRIENDSHIP_SHOWBATCH,
		eCheckFriendShipSrv = FRIENDSHIP_SHOWBATCH,
		SearchUser = SEARCH_USER,
		SEARCH_ATUSER = AT_USERS,
		Topic = SEARCH__MESSAGE_STATUSES,
		JALVABEX_SEARCH_MESS = SEARCH__MESSAGE_STATUSES,
		TopicTimeLine = SEARCH__MESSAGE_STATUSES,
		SERVICE_STATUS_DEL = DELETE_BLOG,
		DELETE_STATUS = DELETE_BLOG,
		DEL_CMT = DELETE_COMMENT,
		FriendList = MESSAGE_CONTACT_USERS,
		RANDOM_CONETNT = FREE_LOOK_OPEN,
		GetFreeSeeWeibo = FREE_LOOK_OPEN,
		PUBLIC_TIMELINE = FREE_LOOK_OPEN,
		HOT_WEIBO = DAILYHOT_REPOST_OPEN,
		GetHotReposts = DAILYHOT_REPOST_OPEN,
		HotStatusTimeLine = DAILYHOT_REPOST_OPEN,
		HOT_TIMELINE = DAILYHOT_REPOST_OPEN,
		GetStarUsers = FAMOUS_POPULACE_LIST,
		HotUserSub = FAMOUS_POPULACE_LIST,
		HotUsers = FAMOUS_POPULACE_LIST,
		/// <summary>
		/// NearByUser and NEARBYUSER differ only in letter case yet hold 56 and 57, so parsing
		/// either name with case ignored cannot tell them apart.
		/// </summary>
		NearByUser = NEARBYTIMELINE,
		NEARBYUSER = NEARYBYUSER,
		LocationTrends = HOURLYHOT_TRENDS_OPEN,
		HotTrends = HOURLYHOT_TRENDS_OPEN,
		REQUEST_HOT_TRENDS = HOURLYHOT_TRENDS_OPEN,
		NS_DOWNLOAD_IMAGE = GET_MAP_IMAGE,
		GetTrends = GET_TRENDS,
		FollowTopic = FOLLOW_TREND,
		JALVABEX_ATTENDTRENDS_CREATE = FOLLOW_TREND,
		FollowTrend = FOLLOW_TREND,
		DestoryTopic = DESTORY_TRENDS,
		DestoryTrend = DESTORY_TRENDS,
		JALVABEX_ATTENDTRENDS_DESTORY = DESTORY_TRENDS,
		Query_Mid = QUERY_MID,
		NS_SHORTURLMUSICINFO = WIDGET_INFO,
		NS_SHORTURLINFO = GET_SHORTURLINFO,
		API_S_GLOBAL = FRIENDS_TIMELINE,
		HOME_TIMELINE = FRIENDS_TIMELINE,
		API_S_USERTIMELINE = GROUP_TIMElINE,
		GroupTimeLine = GROUP_TIMElINE,
		MENTION_STATUS = MENTIONS,
		MentionTimeLine = MENTIONS,
		COMMENT_LIST = COMMENTS_TIMELINE,
		GETCOMMSENTTO = COMMENTS_BYME,
		CommentsByMeTimeLine = COMMENTS_BYME,
		GETCOMMENTLIST = COMMENTS_TOME,
		CommentsToMeTimeLine = COMMENTS_TOME,
		TOMETIMELINE = COMMENTS_TOME,
		NS_COMMENT_UITOP = COMMENTS_BYID,
		READ_COMMENTS_TIMELINE = COMMENTS_BYID,
		NS_RETWEETED_COMMENT_UITOP = COMMENTS_BYID_ORG,
		MENTION_COMMENT = COMMENTS_MENTION,
		MentionCommentsTimeLine = COMMENTS_MENTION,
		API_S_USER = USER_TIMELINE,
		SERVICE_MY_WEIBO = USER_TIMELINE,
		USERTIMELINE = USER_TIMELINE,
		HUSERTIMELINE = USER_TIMELINE,
		/// <summary>
		/// These aliases split between GET_FRIENDS (1011) and GET_FANS (1012); FollowUser holds
		/// 1012.
		/// </summary>
		SERVICE_FOLLOWERS_MYNEW_FROLLOWS = GET_FRIENDS,
		FRIENDS = GET_FRIENDS,
		GETUSERFRIEND = GET_FRIENDS,
		SERVICE_FOLLOWERS_MYNEW_FANS = GET_FANS,
		FOLLOERES = GET_FANS,
		FollowUser = GET_FANS,
		GETUSERFOLLOWER = GET_FANS,
		REQUEST_UPDATE_USERPROFILE = MODIFY_USERINFO,
		SERVICE_USER_PROFILE_IMAGE = UPLOADPROFILEIMAGE,
		GroupList = GROUP_LIST,
		GROUP_LST = GET_USER_GROUP,
		Friendship_Group = GET_USER_GROUP,
		GROUP_MEMBERS_ADD = ADD_USER_GROUP,
		GroupAct_Create = ADD_USER_GROUP,
		GROUP_QUIT = REMOVE_USER_GROUP,
		JALVABEX_GROUPEDIT = EDIT_GROUP,
		GROUP_SET = CREATE_GROUP,
		GET_MEMBERS_OF_GROUP = GET_ALL_FRIENDSOFGROUP,
		GET_ADDRESS = GET_GROUPANDFRIENDS,
		HTTP_REQUEST_GET_SQUARETILES = GET_SEARCH_ICON,
		StatisticInstall = DEAL_LOG,
		/// <summary>
		/// These take the 1030 to 1034 values as written, e.g. DirectMessagesGet equals
		/// DELETE_SINGLE_MESSAGE (1032); map requests by value, not by alias name.
		/// </summary>
		messages = MSG_BY_SINCEID,
		FriendshipsDestroy = DElETE_CONTACT_MESSAGE,
		DirectMessagesGet = DELETE_SINGLE_MESSAGE,
		ShareToWeibo = SERVER_SHARE,
		SendMsg = SEND_MESSAGE,
		GetCaptcha = GET_CAPTCHA,
		notification = GET_NOTIFICATIONS,
		API_A_NOTICE_APP = GET_NOTIFICATIONS_APPLIST,
		API_A_NOTICE_GROUP = GET_NOTIFICATIONS_BYAPP,
		GetAppNotice = GET_NOTIFICATIONS_BYAPP,
		MobileInfoUpload = UPLOAD_INFO,
		/// <summary>
		/// ChunkInit, UploadChunk and CnkFinsh equal 1044, 1045 and 1046, the values of
		/// UPLOAD_INIT, UPLOAD_CHUNK and UPLOAD_MERGE; DirEnroll equals UPLOAD_WHOLE (1047).
		/// </summary>
		ChunkInit = UPLOAD_INIT,
		UploadChunk = UPLOAD_CHUNK,
		CnkFinsh = UPLOAD_MERGE,
		DirEnroll = UPLOAD_WHOLE,
		GET_WEIPAN_URL = GET_ATTACHMENT_URL,
		None = NULL_TYPE,
		NullRequest = NULL_TYPE,
		SHPOISETUS = SHARE_POSITION,

		// 应用的列表适配器使用、引擎没有对应请求的列表类型（只用于比较，不发请求）
		SearchTimeLine = 2000,
		/// <summary>
		/// These list types follow SearchTimeLine (2000) consecutively up to 2005 and share no
		/// value with any request kind.
		/// </summary>
		BilateralTimeLine = 2001,
		RealBilateralTimeLine = 2002,
		UserFavorites = 2003,
		READ_REPOST_TIMELINE = 2004,
		GETMENTION = 2005,

    }
    
    /// <summary>
    /// XML is 0 and JSON is 1; every alias below equals one of the two.
    /// </summary>
    public enum DataType
    {
        XML,
        JSON,

        // 应用(004)中使用的名称
        DataTypeXml = XML,
        /// <summary>
        /// Every member from here to the end equals JSON (1), None, LocalOnly and TextDataType
        /// included; only DataTypeXml above aliases XML. Comparing with DataType.XML is thus the
        /// only way to single out a non-JSON value.
        /// </summary>
        DATA_TYPE_JSON = JSON,
        DataTypeJson = JSON,
        isJson = JSON,
        Json = JSON,
        JSon = JSON,
        JsonDataType = JSON,
        JsonObject = JSON,
        RT_Object = JSON,
        DJSON_OBJECT = JSON,
        UnityRes = JSON,
        DJSON_PACK = JSON,
        IMMEDIATELY = JSON,
        BASIC = JSON,
        InnerLogDataType = JSON,
        LocalOnly = JSON,
        /// <summary>
        /// None here is 1, not 0, so default(DataType) is XML rather than None.
        /// </summary>
        None = JSON,
        DATA_STRING = JSON,
        TextDataType = JSON,
    }

    /// <summary>
    /// The four base members take 0 to 3 in order.
    /// </summary>
    public enum ExitCase
    {
        //normal exit(or switchuser)
        Normal,
        //use has been deactivanted
        Deactivated,
        //exits by exceptions
        Exception,
        Ex_Happend,
        /// <summary>
        /// Background shares Deactivated (1), and ExceptionClosed shares Ex_Happend (3), not
        /// Exception (2), so those two exception members stay distinct.
        /// </summary>
        Background = Deactivated,
        ExceptionClosed = Ex_Happend,
    }

    public enum fileState
    { 
        /// <summary>
        /// sending is 0, faild is 1 and draft is 2.
        /// </summary>
        sending,faild,draft,
        /// <summary>
        /// Draft differs from draft only in case and shares its value; FILE_STATE_ARRIVED is also 2
        /// and compares equal to a draft.
        /// </summary>
        Draft = draft,
        FILE_STATE_ARRIVED = draft
    }

    /// <summary>
    /// Values are assigned explicitly from 0 to 12, so they hold if members are reordered; Default
    /// (0) is what an unset field holds.
    /// </summary>
    public enum EUserCategory
    {
        Default = 0,
        /// <summary>娱乐明星</summary>
        Ent = 1,
        /// <summary>港台名人</summary>
        HK_Famous = 2,
        /// <summary>模特</summary>
        Model = 3,
        /// <summary>美食&amp;博客</summary>
        Cooking = 4,
        /// <summary>体育明星</summary>
        Sport = 5,
        /// <summary>财经名人</summary>
        Finace = 6,
        /// <summary>科技名人</summary>
        Tech = 7,
        /// <summary>歌手</summary>
        Singer = 8,
        /// <summary>作家</summary>
        Writer = 9,
        /// <summary>主持人</summary>
        Moderator = 10,
        /// <summary>媒体总编</summary>
        Medium = 11,
        /// <summary>乐股手</summary>
        Stockplayer = 12
    }
    
    //图片上传质量
    public enum ImageQuality
    {
        /// <summary>
        /// HIGH, MID and LOW are 0, 1 and 2; WeiboTool.ReduceQuality maps them to JPEG qualities
        /// 100, 60 and 30, with HIGH copying the image unchanged.
        /// </summary>
        HIGH = 0,
        MID,//中分辨率图片
        LOW,//低分辨率图片
        High = HIGH,
        Middle = MID,
        Low = LOW,
    }

	public enum UploadState
	{
		/// <summary>
		/// Base values are NotSend 0, Sending 1, UpOK 2 and Failed 3; the members below only alias
		/// them.
		/// </summary>
		NotSend = 0,
	    Sending,
	    UpOK,
	    Failed,
	    isReady = NotSend,
	    Waiting = NotSend,
	    Uploading = Sending,
	    UpLoading = Sending,
	    isSuccess = UpOK,
	    SUCCESS = UpOK,
	    Successful = UpOK,
	    STATE_SUCCESS = UpOK,
	    /// <summary>
	    /// All four names here equal Failed (3), so STATE_HALTED reads the same as a failure.
	    /// </summary>
	    isFailed = Failed,
	    FAILED = Failed,
	    Error = Failed,
	    STATE_HALTED = Failed
	}

	public enum SendState
	{
		/// <summary>
		/// Base values run 0 to 7 in declaration order, Idle through Draft.
		/// </summary>
		Idle = 0,
		Sending,//正在发送
		Failed,
		Cancled,
		Sucess,
		Deleted,//删除了
		NextTime,//等下次
		Draft,//存为草稿
		/// <summary>
		/// Waitting equals Idle (0), Stop equals Cancled (3), Faild equals Failed (2) and Finished
		/// equals Sucess (4); Deleted, NextTime and Draft have no alias.
		/// </summary>
		Waitting = Idle,
		Stop = Cancled,
		Faild = Failed,
		Finished = Sucess

	}
}
