/*
 * Enumerates the relationship states between two users as five values, 0 through 4, and gives
 * several alias names that share those same values.
 */
using System.Xml.Serialization;
using Utils;
using Newtonsoft.Json.Linq;
namespace TalbeVo.Model.JObjectDefine
{
    public enum DetailFriendShip
    {
        Stranger=0,
         Fans,
         Following,
        FollowingByEachOther,
        InBlacklist,
        SourceFollowTarget = Fans,
        TargetFollowSource = Following,
        eFollowedOnly = Following,
        SourceTargerMutual = FollowingByEachOther,
        eFriendRelation = FollowingByEachOther,
        Block = InBlacklist
    }


}
