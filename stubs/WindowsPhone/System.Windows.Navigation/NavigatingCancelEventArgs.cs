// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Navigation.NavigatingCancelEventArgs.
using System.ComponentModel;

namespace System.Windows.Navigation
{
    public sealed partial class NavigatingCancelEventArgs : CancelEventArgs
    {
        /// <summary>
        /// Always cancelable here; the phone makes some navigations not cancelable.
        /// </summary>
        public NavigatingCancelEventArgs(Uri uri, NavigationMode mode) { Uri = uri; NavigationMode = mode; IsCancelable = true; IsNavigationInitiator = true; }
        public Uri Uri { get; private set; }
        public NavigationMode NavigationMode { get; private set; }
        public bool IsCancelable { get; private set; }
        public bool IsNavigationInitiator { get; private set; }
    }
}
