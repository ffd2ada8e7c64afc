// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.FontStyle.
namespace System.Windows
{
    public struct FontStyle
    {
        internal FontStyle(int style) { Style = style; }
        internal int Style { get; private set; }
        public override bool Equals(object o) { return o is FontStyle && ((FontStyle)o).Style == Style; }
        public override int GetHashCode() { return Style; }
    }
}
