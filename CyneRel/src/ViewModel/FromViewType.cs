namespace CyneRel.ViewModel
{
    /// <summary>
    /// 来源页面类型
    /// </summary>
    public enum FromViewType
    {
        /// <summary>
        /// SendWeiboView is explicitly 0, so it is the default FromViewType.
        /// </summary>
        SendWeiboView = 0,          //发微博
        DirectMessageView,          //私信
    }

}
