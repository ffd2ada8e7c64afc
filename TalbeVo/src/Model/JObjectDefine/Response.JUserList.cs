/*
 * ContactUserList pages a list of ContactUser items, each pairing a user with a direct message.
 * Its cursors are ints, unlike the string cursors of JResponseBase.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Newtonsoft.Json;

namespace TalbeVo.Model.JObjectDefine
{
    public class ContactUserList
    {
     
        [JsonProperty("next_cursor")]
        public int NextCursor { get; set; }
        [JsonProperty("previous_cursor")]
        public int PrevCursor { get; set; }
        [JsonProperty("total_number")]
        public int TotalCount { get; set; }
        [JsonProperty("user_list")]
        public ContactUser[] ContactUsers { get; set; }

    }
    public class ContactUser : JItemBase
    {
        [JsonProperty("user")]
        public JUser User { get; set; }
         /// <summary>
         /// Holds a JMsg, so that class's Time and display-text fallbacks apply here too.
         /// </summary>
         [JsonProperty("direct_message")]
         public JMsg Message { get; set; }
        public override JUser GetUser()
        {
            return User;
        }
    }
}
