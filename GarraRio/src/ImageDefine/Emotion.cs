/*
 * Holds one emotion entry that can be read from an "emotion" XML element and also stored as a LINQ
 * to SQL table row keyed on Phrase. XmlElement names the XML children to read, and Column maps
 * members to database columns.
 */
using System.Xml.Serialization;
using System.Data.Linq.Mapping;
using System.Data.Linq;

namespace ImageDefine
{
    [XmlRoot("emotion")]
    [Table]
    public class Emotion
    {
        /// <summary>
        /// 短语
        /// </summary>
        [Column(IsPrimaryKey = true, CanBeNull=false, DbType = "NVARCHAR(20)", IsDbGenerated = false, AutoSync = AutoSync.Always)]
        [XmlElement("phrase")]
        public string Phrase { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        [XmlElement("type")]
        [Column]
        public string Type { get; set; }
        [XmlElement("url")]
        [Column]
        public string Url { get; set; }
        /// <summary>
        /// 表情是否常用
        /// </summary>
        [XmlElement("is_hot", typeof(bool))]
        [Column]
        public bool IsHot { get; set; }
        /// <summary>
        /// 排位
        /// </summary>
        [Column]
        [XmlElement("order_number")]
        public string OrderNumber { get; set; }
        /// <summary>
        /// 类别
        /// </summary>
        [XmlElement("category")]
        [Column]
        public string Category { get; set; }
        /// <summary>
        /// LINQ to SQL uses this version column to detect rows that changed since they were loaded.
        /// It is private, so XmlSerializer skips it.
        /// </summary>
        [Column(IsVersion=true)]
        private Binary _version;
    }
}
