// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Navigation.NavigationService.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Xml;

namespace System.Windows.Navigation
{
    /// <summary>Navigation of one Frame: "/View/X.xaml?k=v" makes the page whose x:Class the application
    /// assembly's resource View/X.xaml names; the query string goes to NavigationContext.QueryString.
    /// Navigation runs queued on the UI thread, as on the phone.</summary>
    public sealed partial class NavigationService
    {
        readonly Frame frame;
        readonly List<JournalEntry> backStack = new List<JournalEntry>();

        internal NavigationService(Frame frame) { this.frame = frame; }

        /// <summary>
        /// Setting Source does not navigate here, unlike the phone, where setting it starts a
        /// navigation.
        /// </summary>
        public Uri Source { get; set; }
        public Uri CurrentSource { get; private set; }
        public bool CanGoBack { get { return backStack.Count > 0; } }
        public bool CanGoForward { get { return false; } }

        /// <summary>Newest entry first.</summary>
        public IEnumerable<JournalEntry> BackStack { get { return backStack.AsEnumerable().Reverse().ToList(); } }

        public event NavigatedEventHandler Navigated;
        public event NavigatingCancelEventHandler Navigating;
        public event NavigationFailedEventHandler NavigationFailed;
        public event NavigationStoppedEventHandler NavigationStopped;

        public bool Navigate(Uri source)
        {
            if (source == null) throw new ArgumentNullException("source");
            if (!frame.Dispatcher.CheckAccess()) { frame.Dispatcher.BeginInvoke(() => Navigate(source)); return true; }
            var navigating = Begin(source, NavigationMode.New);
            frame.Dispatcher.BeginInvoke(() => Run(navigating));
            return true;
        }

        public void GoBack()
        {
            if (!CanGoBack) throw new InvalidOperationException("Cannot go back.");
            var navigating = Begin(backStack[backStack.Count - 1].Source, NavigationMode.Back);
            frame.Dispatcher.BeginInvoke(() => { if (CanGoBack) Run(navigating); else if (inProgress == navigating) Stop(); });
        }

        /// <summary>The navigation queued or being decided (Navigating). As on the phone, a navigation
        /// started meanwhile stops it: NavigationStopped, at once.</summary>
        NavigatingCancelEventArgs inProgress;

        NavigatingCancelEventArgs Begin(Uri uri, NavigationMode mode)
        {
            if (inProgress != null) Stop();
            return inProgress = new NavigatingCancelEventArgs(uri, mode);
        }

        void Stop()
        {
            var stopped = new NavigationEventArgs(frame.Content, inProgress.Uri, inProgress.NavigationMode, true);
            inProgress = null;
            var s = NavigationStopped;
            if (s != null) s(frame, stopped);
            frame.RaiseNavigationStopped(stopped);
        }

        public void GoForward() { throw new InvalidOperationException("Cannot go forward."); }

        /// <summary>
        /// Does nothing here; on the phone it stops a navigation not yet processed.
        /// </summary>
        public void StopLoading() { }

        public void Refresh() { }

        public JournalEntry RemoveBackEntry()
        {
            if (backStack.Count == 0) return null;
            var e = backStack[backStack.Count - 1];
            backStack.RemoveAt(backStack.Count - 1);
            return e;
        }

        void Run(NavigatingCancelEventArgs navigating)
        {
            if (inProgress != navigating) return;
            var uri = navigating.Uri;
            var mode = navigating.NavigationMode;
            var mapped = frame.UriMapper != null ? frame.UriMapper.MapUri(uri) ?? uri : uri;
            var oldPage = frame.Content as Page;
            if (oldPage != null) oldPage.InternalNavigatingFrom(navigating);
            if (!navigating.Cancel && inProgress == navigating)
            {
                var h = Navigating;
                if (h != null) h(frame, navigating);
                frame.RaiseNavigating(navigating);
            }
            if (inProgress != navigating) return;
            if (navigating.Cancel)
            {
                Stop();
                return;
            }
            inProgress = null;

            object content;
            if (mode == NavigationMode.Back) content = backStack[backStack.Count - 1].Content;
            else
            {
                try { content = CreateContent(mapped); }
                catch (Exception ex)
                {
                    if (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
                    var failed = new NavigationFailedEventArgs(uri, ex);
                    var f = NavigationFailed;
                    if (f != null) f(frame, failed);
                    frame.RaiseNavigationFailed(failed);
                    // An unhandled failure is only written to the error stream here; the phone
                    // throws it instead.
                    if (!failed.Handled) Console.Error.WriteLine("Navigation to " + uri + " failed: " + ex);
                    return;
                }
            }

            var args = new NavigationEventArgs(content, uri, mode, true);
            if (oldPage != null) oldPage.InternalNavigatedFrom(args);
            if (mode == NavigationMode.Back) backStack.RemoveAt(backStack.Count - 1);
            else if (frame.Content != null) backStack.Add(new JournalEntry(CurrentSource, frame.Content));

            var page = content as Page;
            if (page != null)
            {
                page.NavigationService = this;
                page.NavigationContext = new NavigationContext(ParseQuery(mapped.OriginalString));
            }
            CurrentSource = uri;
            Source = uri;
            frame.SetContentFromNavigation(content, uri);

            var n = Navigated;
            if (n != null) n(frame, args);
            frame.RaiseNavigated(args);
            if (page != null) page.InternalNavigatedTo(args);
        }

        internal static Dictionary<string, string> ParseQuery(string uri)
        {
            var result = new Dictionary<string, string>();
            var q = uri.IndexOf('?');
            if (q < 0) return result;
            var query = uri.Substring(q + 1);
            var hash = query.IndexOf('#');
            if (hash >= 0) query = query.Substring(0, hash);
            foreach (var part in query.Split('&'))
            {
                if (part.Length == 0) continue;
                var eq = part.IndexOf('=');
                var key = Uri.UnescapeDataString(eq < 0 ? part : part.Substring(0, eq));
                var value = eq < 0 ? "" : Uri.UnescapeDataString(part.Substring(eq + 1));
                result[key] = value;
            }
            return result;
        }

        static object CreateContent(Uri uri)
        {
            var type = ResolvePageType(uri.OriginalString);
            return Activator.CreateInstance(type);
        }

        /// <summary>The page type that the XAML at the URI names with x:Class.</summary>
        internal static Type ResolvePageType(string uri)
        {
            var path = uri;
            var q = path.IndexOfAny(new[] { '?', '#' });
            if (q >= 0) path = path.Substring(0, q);
            Assembly asm;
            string resource;
            if (!Application.ResolveResource(path, out asm, out resource))
                throw new InvalidOperationException("No application assembly to navigate in: " + uri);
            var info = Application.GetResourceStream(new Uri(path, UriKind.Relative));
            if (info != null)
            {
                string className = null;
                using (var reader = XmlReader.Create(info.Stream))
                {
                    while (reader.Read())
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            className = reader.GetAttribute("Class", "http://schemas.microsoft.com/winfx/2006/xaml");
                            break;
                        }
                }
                if (className != null)
                {
                    var t = asm.GetType(className) ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className)).FirstOrDefault(x => x != null);
                    if (t != null) return t;
                    throw new InvalidOperationException("Page type " + className + " not found for " + uri);
                }
            }
            var name = Path.GetFileNameWithoutExtension(resource);
            var byName = asm.GetTypes().FirstOrDefault(t => t.Name == name && typeof(Page).IsAssignableFrom(t));
            if (byName != null) return byName;
            throw new InvalidOperationException("No XAML resource " + resource + " in " + asm.GetName().Name);
        }
    }
}
