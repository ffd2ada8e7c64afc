/*
 * Concrete list responses over JResponseBase. Each class binds the item array under its own JSON
 * key ("statuses", "comments", "reposts", "users", "favorites") and returns it unchanged from
 * GetEntities, while the cursors and total count come from the shared base. JStatuesList and
 * JRepostStatusList both yield JStatus items and differ only in the key they read.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using Newtonsoft.Json;

namespace TalbeVo.Model.JObjectDefine
{
    public class JStatuesList : JResponseBase<JStatus>
    {
        [JsonProperty("statuses")]
        public JStatus[] Entities { get; set; }
        public override JStatus[] GetEntities()
        {
            return Entities;
        }
    }
    public class JCommentsList : JResponseBase<JComment>
    {
        [JsonProperty("comments")]
        public JComment[] Entities { get; set; }
        public override JComment[] GetEntities()
        {
            return Entities;
        }
    }

    public class JRepostStatusList : JResponseBase<JStatus>
    {
        [JsonProperty("reposts")]
        public JStatus[] Entities { get; set; }
        public override JStatus[] GetEntities()
        {
            return Entities;
        }
    }

    /// <summary>
    /// Its "users" key is the same as JBlackList's, but here the items deserialize as JUser rather
    /// than JBlacklistUser.
    /// </summary>
    public class JUserList : JResponseBase<JUser>
    {
        [JsonProperty("users")]
        public JUser[] Entities { get; set; }

        public override JUser[] GetEntities()
        {
            return Entities;
        }
    }

    public class JFavoritesList : JResponseBase<JFavorite>
    {
        [JsonProperty("favorites")]
        public JFavorite[] Entities { get; set; }
        public override JFavorite[] GetEntities()
        {
            return Entities;
        }
    }
}
