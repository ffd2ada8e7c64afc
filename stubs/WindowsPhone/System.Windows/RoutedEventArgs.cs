// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.RoutedEventArgs.
namespace System.Windows
{
    public partial class RoutedEventArgs : EventArgs
    {
        public object OriginalSource { get; set; }
    }
}
