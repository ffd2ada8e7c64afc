/*
 * Maps the root "emotions" element; each "emotion" child becomes one array entry.
 */
using System.Xml.Serialization;

namespace ImageDefine
{
    [XmlRoot("emotions")]
    public class Emotions
    {
        [XmlElement("emotion")]
        public Emotion[] _Emotions { get; set; }
    }
}
