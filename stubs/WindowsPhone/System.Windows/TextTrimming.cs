// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.TextTrimming.
namespace System.Windows
{
    public enum TextTrimming { None = 0, WordEllipsis = 2 }
}
