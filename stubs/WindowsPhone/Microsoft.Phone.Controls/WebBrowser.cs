// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Controls.WebBrowser: records where it was sent and raises Navigating, Navigated and LoadCompleted; no page is fetched, shown or scripted.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Microsoft.Phone.Controls
{
    public sealed partial class WebBrowser : Control
    {
        public static readonly DependencyProperty SourceProperty = DependencyProperty.Register("Source", typeof(Uri), typeof(WebBrowser), new PropertyMetadata(null, OnSourceChanged));
        public static readonly DependencyProperty IsScriptEnabledProperty = DependencyProperty.Register("IsScriptEnabled", typeof(bool), typeof(WebBrowser), new PropertyMetadata(false));

        private bool navigating;

        public Uri Source { get { return (Uri)GetValue(SourceProperty); } set { SetValue(SourceProperty, value); } }
        public bool IsScriptEnabled { get { return (bool)GetValue(IsScriptEnabledProperty); } set { SetValue(IsScriptEnabledProperty, value); } }

        public event EventHandler<NavigatingEventArgs> Navigating;
        public event EventHandler<NavigationEventArgs> Navigated;
        public event EventHandler<NavigationEventArgs> LoadCompleted;
        public event NavigationFailedEventHandler NavigationFailed;

        public void Navigate(Uri uri)
        {
            if (uri == null) throw new ArgumentNullException("uri");
            Dispatcher.BeginInvoke(() => Run(uri));
        }

        /// <summary>
        /// Does nothing in this stub; the phone WebBrowser shows the given HTML.
        /// </summary>
        public void NavigateToString(string html) { }

        /// <summary>
        /// Always empty here; the phone control returns the current page's markup.
        /// </summary>
        public string SaveToString() { return ""; }

        /// <summary>No script engine: every call returns null.</summary>
        public object InvokeScript(string scriptName, params string[] args) { return null; }

        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var b = (WebBrowser)d;
            if (!b.navigating && e.NewValue != null) b.Navigate((Uri)e.NewValue);
        }

        private void Run(Uri uri)
        {
            var args = new NavigatingEventArgs(uri);
            var h = Navigating;
            if (h != null) h(this, args);
            if (args.Cancel) return;
            navigating = true;
            try { Source = uri; }
            finally { navigating = false; }
            Console.WriteLine("[browser] " + uri.OriginalString);
            var done = new NavigationEventArgs(null, uri);
            var n = Navigated;
            if (n != null) n(this, done);
            var l = LoadCompleted;
            if (l != null) l(this, done);
        }
    }
}
