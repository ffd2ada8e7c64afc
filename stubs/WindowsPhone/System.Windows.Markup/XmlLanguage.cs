// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Markup.XmlLanguage.
namespace System.Windows.Markup
{
    public sealed partial class XmlLanguage
    {
        XmlLanguage(string tag) { IetfLanguageTag = tag; }
        public string IetfLanguageTag { get; private set; }
        public static XmlLanguage GetLanguage(string ietfLanguageTag) { return new XmlLanguage(ietfLanguageTag); }
    }
}
