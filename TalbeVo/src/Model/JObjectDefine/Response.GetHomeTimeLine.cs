/*
 * Defines the rich-text model for a status and the generic paged response envelope. Each
 * StatusEntity subclass records a start index and a length and adds a face, topic, URL or mention,
 * and WeiboStatus pairs a text with a list of them. JResponseBase<T> carries the previous and next
 * cursors and the total count shared by list responses. Each subclass maps its own JSON array and
 * returns it through GetEntities.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Net.NetworkInformation;
using System.IO;
using System.Xml.Serialization;
using TalbeVo;
using System.Windows.Resources;
using System.Windows.Markup;
using Newtonsoft.Json;
using Utils;


namespace TalbeVo.Model.JObjectDefine
{
    public abstract class StatusEntity
    {
        public int StartIndex { get; set; }
        public int Length { get; set; }
    }

    public class FaceEntity : StatusEntity
    {
        public string Path { get; set; }
        public string Text { get; set; }
    }

    public class TopicEntity : StatusEntity
    {
        public string Topic { get; set; }
    }

    public class UrlEntity : StatusEntity
    {
        public string Url { get; set; }
        public string Ids { get; set; }
    }

    public class MentionEntity : StatusEntity
    {
        public string ScreenName { get; set; }
    }

    public class WeiboStatus
    {
        public WeiboStatus()
        {
            // Starts empty so callers can add entities without a null check.
            Entities = new List<StatusEntity>();
        }
        public string Text { get; set; }
        public List<StatusEntity> Entities { get; set; }

    }

   
    public abstract class JResponseBase<T> where T : JItemBase
    {
        /// <summary>
        /// Gives a common way to read the items of any list response, whichever JSON key the
        /// subclass maps.
        /// </summary>
        public abstract T[] GetEntities();
        [JsonProperty("previous_cursor")]
        public string PreviousCursor { get; set; }
        [JsonProperty("next_cursor")]
        public string NextCursor { get; set; }
        [JsonProperty("total_number")]
        public int TotalNumber { get; set; }

    }
    public class JBlackList : JResponseBase<JBlacklistUser>
    {
        [JsonProperty("users")]
        public JBlacklistUser[] Entities { get; set; }
        /// <summary>
        /// Returns null when the response carries no "users" array.
        /// </summary>
        public override JBlacklistUser[] GetEntities()
        {
            return Entities;
        }



    }
}
