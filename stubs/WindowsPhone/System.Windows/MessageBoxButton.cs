// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.MessageBoxButton.
namespace System.Windows
{
    public enum MessageBoxButton { OK = 0, OKCancel = 1 }
}
