/*
 * Holds one page of a cursor-paged user list read by Json.NET: the users plus next_cursor and
 * previous_cursor, which identify the neighbouring pages. JUserSearched carries the same three
 * keys for search results but stores the users in an array instead of a List.
 */
using System.Collections.Generic;

using Newtonsoft.Json;
namespace TalbeVo.Model.JObjectDefine
{
    /// <summary>
    /// 用户信息，按frindship.friends_by_id_cursor 或frindship.followers_by_id_cursor 等接口用到的有多个cursor属性的取得
    /// </summary>
    public class JUserInfo
    { 
        /// <summary>
        /// 用户列表
        /// </summary>
        [JsonProperty ("users")]
        public List<JUser> User { get; set; }
       
        /// <summary>
        /// 当前一页的第一条大于此（上一页）的相关内容的cursor
        /// </summary>
        [JsonProperty ("next_cursor")]        
        public int NextCursor { get; set; }

        /// <summary>
        /// 当前一页的lastItem小于此（下一页）的相关内容的cursor
        /// </summary>
        [JsonProperty("previous_cursor")]        
        public int PreviousCursor { get; set; }
    }

    /// <summary>
    /// 搜索用户
    /// </summary>
    public class JUserSearched
    {
        [JsonProperty("users")]
        public JUser[] User { get; set; }

        [JsonProperty("next_cursor")]
        public int NextCursor { get; set; }

        [JsonProperty("previous_cursor")]
        public int PreviousCursor { get; set; }
    }
}
