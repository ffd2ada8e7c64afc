// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Navigation.NavigationEventArgs.
namespace System.Windows.Navigation
{
    public sealed partial class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(object content, Uri uri) : this(content, uri, NavigationMode.New, true) { }
        public NavigationEventArgs(object content, Uri uri, NavigationMode mode, bool isNavigationInitiator)
        {
            Content = content; Uri = uri; NavigationMode = mode; IsNavigationInitiator = isNavigationInitiator;
        }
        public object Content { get; private set; }
        public Uri Uri { get; private set; }
        public NavigationMode NavigationMode { get; private set; }
        public bool IsNavigationInitiator { get; private set; }
    }
}
