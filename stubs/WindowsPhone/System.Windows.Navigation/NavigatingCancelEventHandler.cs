// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Navigation.NavigatingCancelEventHandler.
namespace System.Windows.Navigation
{
    public delegate void NavigatingCancelEventHandler(object sender, NavigatingCancelEventArgs e);
}
