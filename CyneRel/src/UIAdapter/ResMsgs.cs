/*
 * XML-serializable "rss" root that carries a sid, a count kept as text, and the message items read
 * from repeated "msg" elements.
 */
using System.Collections.Generic;
using TalbeVo.Model.JObjectDefine;
using System.Xml.Serialization;
using CyneRel.DataBase;
namespace CyneRel.UIAdapter
{
    /// <summary>
    /// 原创微博消息实体
    /// </summary>
    [XmlRoot("rss")]
    public class ResMsgs
    {
        [XmlElement("sid")]
        public string Sid { get; set; }
        [XmlElement("count")]
        public string Count { get; set; }
        [XmlElement("msg")]
        public List<MessageItem> MessageItem { get; set; }
    }
}
