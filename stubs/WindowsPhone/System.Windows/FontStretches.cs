// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.FontStretches.
namespace System.Windows
{
    public static partial class FontStretches
    {
        public static FontStretch Normal { get { return new FontStretch(5); } }
    }
}
