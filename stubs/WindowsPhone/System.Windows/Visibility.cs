// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Visibility.
namespace System.Windows
{
    public enum Visibility { Visible = 0, Collapsed = 1 }
}
