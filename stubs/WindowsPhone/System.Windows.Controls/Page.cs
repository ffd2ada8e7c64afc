// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Controls.Page.
using System.Windows.Navigation;

namespace System.Windows.Controls
{
    public partial class Page : UserControl
    {
        public NavigationService NavigationService { get; internal set; }
        public NavigationContext NavigationContext { get; internal set; }
        public string Title { get; set; }
        public NavigationCacheMode NavigationCacheMode { get; set; }

        protected virtual void OnNavigatedTo(NavigationEventArgs e) { }
        protected virtual void OnNavigatedFrom(NavigationEventArgs e) { }
        protected virtual void OnNavigatingFrom(NavigatingCancelEventArgs e) { }

        internal virtual void InternalNavigatedTo(NavigationEventArgs e) { OnNavigatedTo(e); }
        internal virtual void InternalNavigatedFrom(NavigationEventArgs e) { OnNavigatedFrom(e); }
        internal virtual void InternalNavigatingFrom(NavigatingCancelEventArgs e) { OnNavigatingFrom(e); }
    }
}
