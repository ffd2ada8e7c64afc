namespace CyneRel.ViewModel
{
    /// <summary>
    /// 发微博类型
    /// </summary>
    public enum SendWeiboType
    {
        NewWeibo,           //新微博
        Retweet,            //转发
        Comment,            //评论
        ReplyComment,       //回复评论
        RetweetRetweet,     //转发转发
        FeedBack            //意见反馈
    }

    /// <summary>
    /// 设置枚举类型
    /// </summary>
    public enum SettingType
    {
        /// <summary>
        /// Members are numbered implicitly from 0, so inserting one shifts the value of every later
        /// member.
        /// </summary>
        DirectMessagePush,              //移动私信推送
        Push,                           //移动推送
        AutoRefreshAtStart,             //启动时自动刷新
        EnableLog,                      //日志开关
        Orientation,                    //屏幕横竖
        Location,                       //当前定位
        FullScreen,                     //全屏模式
        ExitConfirm                     //退出提示
    }

    public enum AlarmType
    {
        Sound,
        Vibrate,
        VibrateAndSound
    }

    /// <summary>
    /// 阅读模式
    /// </summary>
    public enum ReadingMode
    {
        /// <summary>
        /// Classic has value 0, so it is the default for an unset ReadingMode.
        /// </summary>
        Classic, //经典模式
        PreviewImage, //预览模式
        NoImage    //无图模式
    }

    /// <summary>
    /// 图片滤镜效果
    /// </summary>
    public enum FilterType
    {
        /// <summary>
        /// Orign has value 0, so it is the default for an unset FilterType.
        /// </summary>
        Orign,                 //原始
        BlackWhite,                 //黑白
        ReversalFilm,               //反转效果
        TiltShift,                  //中轴偏移
        Fog,                        //雾化
        OldPhoto,       //老照片
        Sharpen,        //锐化
        Autumn,         //秋色
        Lomo,           //Lomo
        Indigo,         //靛青滤镜
        Film            //冲印效果
    }
}
