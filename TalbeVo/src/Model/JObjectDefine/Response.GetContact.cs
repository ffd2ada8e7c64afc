using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using Newtonsoft.Json;
namespace TalbeVo.Model.JObjectDefine
{
    public class PhoneUser:ObservableObject
    {

        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("phone")]
         public string PhoneNumber { get; set; }
        /// <summary>
        /// -1:不在线
        //0：正在关注
        //1：尚未关注
        //2：等待验证
        //3：可以关注
        /// </summary>
         [JsonProperty("flag")]
        public int Flag { get; set; }
        /// <summary>
        /// Only flag 0 reads as following. The setter only ever writes 0 or 1, so values -1,
        /// 2 and 3 do not survive a write through IsFollowing.
        /// </summary>
        public bool IsFollowing { get { if (Flag == 0) return true; 
            else return false; }
            set {
                if (value == true)
                    Flag = 0;
                else Flag = 1;
               
            } }
         [JsonProperty("full")]
        public string UserStr { get; set; }
         [JsonProperty("user")]
         public JUser User { get; set; }
    }

     public class ContactRes
    {
        /// <summary>
        /// The JSON key "page" is stored as Start.
        /// </summary>
        [JsonProperty("page")]
         public int Start { get; set; }
         [JsonProperty("remain")]
         public int Remain { get; set; }
         [JsonProperty("data")]
         public List<PhoneUser> Contacts { get; set; }
         /// <summary>
         /// Contacts starts as an empty list, so it is non-null when the response has no "data"
         /// key.
         /// </summary>
         public ContactRes()
         {
             this.Contacts = new List<PhoneUser>();
         }
    }
}
