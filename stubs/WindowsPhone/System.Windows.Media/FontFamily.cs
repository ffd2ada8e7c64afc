// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Media.FontFamily.
namespace System.Windows.Media
{
    public partial class FontFamily
    {
        public FontFamily(string familyName) { Source = familyName; }
        public string Source { get; private set; }
        public override string ToString() { return Source; }
    }
}
