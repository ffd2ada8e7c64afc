using System.Collections.Generic;
using Newtonsoft.Json;

namespace TalbeVo.Model.JObjectDefine
{
    /// <summary>
    /// JAccount
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class JAccount
    {
        [JsonProperty("users")]
        public List<JUserInfor> Users { get; set; }

        public JAccount()
        {
            this.Users = new List<JUserInfor>();
        }
    }   
}
