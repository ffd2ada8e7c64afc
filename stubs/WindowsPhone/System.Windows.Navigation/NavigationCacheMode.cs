// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Navigation.NavigationCacheMode.
namespace System.Windows.Navigation
{
    public enum NavigationCacheMode { Disabled = 0, Required = 1, Enabled = 2 }
}
