// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.TextWrapping.
namespace System.Windows
{
    public enum TextWrapping { Wrap = 2, NoWrap = 1 }
}
