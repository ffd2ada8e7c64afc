/*
 * Declares reset kinds, attachment kinds and list directions across two namespaces.
 */
using CyneRel.DataBase;
using TalbeVo.Model.JObjectDefine;
using Microsoft.Phone.Controls;

namespace CyneRel.Service
{
    /// <summary>
    /// Codes start at 1, so a zero ResetType matches no member.
    /// </summary>
    public enum ResetType
    {
        cmt = 1,
        mention_status = 2,
        dm = 3,
        follower = 4,
        mention_cmt = 5,
        notice = 6
    }

    public enum DAttachType
    { 
        IMAGE,
        AUIDO
    };
}

namespace CyneRel.UIAdapter
{
    /// <summary>
    /// 列表动作
    /// </summary>
    public enum ListAct
    {
        LIST_UP = 0,
        LIST_DOWN
    };
}
