// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Navigation.NavigationStoppedEventHandler.
namespace System.Windows.Navigation
{
    public delegate void NavigationStoppedEventHandler(object sender, NavigationEventArgs e);
}
