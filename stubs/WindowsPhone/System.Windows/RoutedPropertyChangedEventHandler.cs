// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.RoutedPropertyChangedEventHandler.
namespace System.Windows
{
    public delegate void RoutedPropertyChangedEventHandler<T>(object sender, RoutedPropertyChangedEventArgs<T> e);
}
