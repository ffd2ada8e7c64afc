// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.HorizontalAlignment.
namespace System.Windows
{
    public enum HorizontalAlignment { Left = 0, Center = 1, Right = 2, Stretch = 3 }
}
