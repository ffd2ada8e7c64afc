// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Navigation.NavigatedEventHandler.
namespace System.Windows.Navigation
{
    public delegate void NavigatedEventHandler(object sender, NavigationEventArgs e);
}
