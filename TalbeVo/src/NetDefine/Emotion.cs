using System;
using System.Xml.Serialization;
using System.Data.Linq.Mapping;

namespace NetDefine
{
    /// <summary>
    /// 数据库上下文
    /// </summary>
    public class EmotionDataContext : System.Data.Linq.DataContext
    {
        /// <summary>
        /// DataContext fills Table&lt;T&gt; fields in its own constructor, so this needs no
        /// assignment.
        /// </summary>
        public System.Data.Linq.Table<Emotion> Emotions;

        public EmotionDataContext(string connectionString)
            : base(connectionString)
        { }
    }

    /// <summary>
    /// Each &lt;emotion&gt; element becomes one Emotion, which is also a table row. Phrase is the
    /// primary key, so two entries with the same phrase cannot both be inserted. OrderNumber is
    /// text, so ordering by it is by string: "10" sorts before "9".
    /// </summary>
    [XmlRoot("emotions")]
    public class Emotions
    {
        [XmlElement("emotion")]
        public Emotion[] _Emotions { get; set; }
    }

    /// <summary>
    /// 表情数据
    /// </summary> 
    [Table]
    [XmlRoot("emotion")]
    public class Emotion
    {
        /// <summary>
        /// 短语
        /// </summary>
        [System.Data.Linq.Mapping.Column(AutoSync = AutoSync.Always, CanBeNull = false, IsDbGenerated = false, IsPrimaryKey = true)]
        [XmlElement("phrase")]
        public string Phrase { get; set; }
        /// <summary>
        /// 类型
        /// </summary>
        [Column]
        [XmlElement("type")]
        public string Type { get; set; }
        /// <summary>
        /// Img路径
        /// </summary>
        [Column]
        [XmlElement("url")]
        public string Url { get; set; }
        /// <summary>
        /// 是否是热门表情
        /// </summary>
        [Column]
        [XmlElement("is_hot", typeof(bool))]
        public bool IsHot { get; set; }
        /// <summary>
        /// 热门表情的顺序
        /// </summary>
        [Column]
        [XmlElement("order_number")]
        public string OrderNumber { get; set; }
        /// <summary>
        /// 表情类别
        /// </summary>
        [Column]
        [XmlElement("category")]
        public string Category { get; set; }

        /// <summary>
        /// Row version. LINQ to SQL fills it on insert and checks it on update, so submitting
        /// changes from a stale copy raises a ChangeConflictException. It is private, so
        /// XmlSerializer ignores it.
        /// </summary>
        [Column(IsVersion = true)]
        private System.Data.Linq.Binary _version;

    } // end Emotion class
}
