// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.RoutedEventHandler.
namespace System.Windows
{
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);
}
