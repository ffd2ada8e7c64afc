/*
 * JFavorite wraps a favorited status with its favorite time and tags, and forwards Id, IsDeleted
 * and GetUser to that wrapped status.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using Newtonsoft.Json;
namespace TalbeVo.Model.JObjectDefine
{
    public class JFavorite : JItemBase
    {
        /// <summary>
        /// Reads through Statues, so Statues must be deserialized before Id, IsDeleted or GetUser
        /// is used; a null Statues throws.
        /// </summary>
        public override string Id
        {
            get
            {
                return Statues.Id;
            }

        }

        [JsonProperty("status")]
        public JStatus Statues { get; set; }
        [JsonProperty("favorited_time")]
        public string FavoritedTime { get; set; }
        [JsonProperty("tags")]
        public JTag[] Tags { get; set; }
        public override int IsDeleted
        {
            get
            {
                return Statues.IsDeleted;
            }
        }
       
        public override JUser GetUser()
        {
            return this.Statues.User;
        }


    }
    public class JTag
    {
        public string ID { get; set; }
        public string Tags { get; set; }
    }
}
