// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.TextAlignment.
namespace System.Windows
{
    public enum TextAlignment { Center = 0, Left = 1, Right = 2, Justify = 3 }
}
