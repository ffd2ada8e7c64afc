// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.FontStretch.
namespace System.Windows
{
    public struct FontStretch
    {
        internal FontStretch(int stretch) { Stretch = stretch; }
        internal int Stretch { get; private set; }
    }
}
