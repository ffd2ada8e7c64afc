// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Controls.Frame.
using System.Collections.Generic;
using System.Windows.Navigation;

namespace System.Windows.Controls
{
    /// <summary>Holds the current page as Content; navigation as NavigationService says.</summary>
    public partial class Frame : ContentControl
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(Uri), typeof(Frame), new PropertyMetadata(null, OnSourceChanged));
        public static readonly DependencyProperty UriMapperProperty = DependencyProperty.Register("UriMapper", typeof(UriMapperBase), typeof(Frame), new PropertyMetadata(null));

        readonly NavigationService service;

        public Frame() { service = new NavigationService(this); }

        internal NavigationService NavigationService { get { return service; } }

        public Uri Source { get { return (Uri)GetValue(SourceProperty); } set { SetValue(SourceProperty, value); } }
        public Uri CurrentSource { get { return service.CurrentSource; } }
        public UriMapperBase UriMapper { get { return (UriMapperBase)GetValue(UriMapperProperty); } set { SetValue(UriMapperProperty, value); } }
        public bool CanGoBack { get { return service.CanGoBack; } }
        public bool CanGoForward { get { return service.CanGoForward; } }
        public IEnumerable<JournalEntry> BackStack { get { return service.BackStack; } }

        public event NavigatedEventHandler Navigated;
        public event NavigatingCancelEventHandler Navigating;
        public event NavigationFailedEventHandler NavigationFailed;
        public event NavigationStoppedEventHandler NavigationStopped;

        public bool Navigate(Uri source) { return service.Navigate(source); }
        public void GoBack() { service.GoBack(); }
        public void GoForward() { service.GoForward(); }
        public void StopLoading() { service.StopLoading(); }
        public JournalEntry RemoveBackEntry() { return service.RemoveBackEntry(); }

        /// <summary>Source set from code navigates there (a navigation sets it to the page it shows).</summary>
        static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var frame = (Frame)d;
            var uri = e.NewValue as Uri;
            if (uri != null && !Equals(uri, frame.service.CurrentSource)) frame.service.Navigate(uri);
        }

        internal void SetContentFromNavigation(object content, Uri uri)
        {
            Content = content;
            Source = uri;
        }

        internal void RaiseNavigated(NavigationEventArgs e) { var h = Navigated; if (h != null) h(this, e); }
        internal void RaiseNavigating(NavigatingCancelEventArgs e) { var h = Navigating; if (h != null) h(this, e); }
        internal void RaiseNavigationFailed(NavigationFailedEventArgs e) { var h = NavigationFailed; if (h != null) h(this, e); }
        internal void RaiseNavigationStopped(NavigationEventArgs e) { var h = NavigationStopped; if (h != null) h(this, e); }
    }
}
