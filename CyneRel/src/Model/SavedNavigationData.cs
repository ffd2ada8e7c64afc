/*
 * Plain settable holder for a user, a selected index, two list positions and two follow flags.
 */
using TalbeVo.Model.JObjectDefine;

namespace CyneRel.Model
{
    public class SavedNavigationData
    {
        public JUser CurrentUser { get; set; }
        public int SelectIndex { get; set; }
        public double FanListPos { get; set; }
        public double FriendsListPos { get; set; }
        public bool IsFollowing { get; set; }
        public bool IsFollowedBy { get; set; }
    }
}
