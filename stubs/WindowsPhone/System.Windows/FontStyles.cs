// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.FontStyles.
namespace System.Windows
{
    public static partial class FontStyles
    {
        public static FontStyle Normal { get { return new FontStyle(0); } }
        public static FontStyle Italic { get { return new FontStyle(2); } }
    }
}
