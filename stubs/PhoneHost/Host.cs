// Stands in for the phone's part in starting and using the app (not phone API): runs the UI thread
// (the stand-in's dispatcher), creates CyneRel.App, raises Startup and Launching, navigates the frame
// to the start page named in the app manifest, and then does what a user does (tap, hold, press and release,
// type, app bar, menu, back) and reads the screen back as text. PhoneHost's Program and the tests both use it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Threading;
using System.Xml.Linq;
using JalvabexUI.PromptControl;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Controls.Primitives;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using Utils;

namespace PhoneHost
{
    public sealed class Host
    {
        const string AppType = "CyneRel.App, CyneRel";
        const string ManifestPath = "/CyneRel;component/Properties/WMAppManifest.xml";

        UIElement focused;

        Host() { }

        public Application App { get; private set; }
        public PhoneApplicationFrame Frame { get; private set; }

        /// <summary>True once the app has closed (back from the first page, or quit).</summary>
        public bool Closed { get; private set; }

        public static Dispatcher UI { get { return Deployment.Current.Dispatcher; } }

        /// <summary>The page on the screen.</summary>
        public PhoneApplicationPage Page { get { return OnUI(() => Frame.Content as PhoneApplicationPage); } }

        /// <summary>Points the app at a server (the server_uri setting, and the fixed hosts through the
        /// proxy at the server's root), as PhoneHost's --server does. Call before Start.</summary>
        public static void UseServer(string serverUri)
        {
            PersistData.AddOrUpdateValue("server_uri", serverUri);
            var uri = new Uri(serverUri);
            string root = uri.Scheme + "://" + uri.Authority;
            Environment.SetEnvironmentVariable("http_proxy", root);
            HttpClient.DefaultProxy = new WebProxy(root) { BypassProxyOnLocal = true };
        }

        /// <summary>Puts a contact "NAME:NUMBER" in the phone's address book, as PhoneHost's --contact does.</summary>
        public static void UseContact(string spec)
        {
            int colon = spec.LastIndexOf(':');
            if (colon <= 0) throw new ArgumentException("expected NAME:NUMBER, got " + spec);
            Microsoft.Phone.UserData.Contacts.Add(spec.Substring(0, colon), spec.Substring(colon + 1));
        }

        /// <summary>Starts the app as the phone does on a tap of its tile (or of a pinned tile, a toast, a share from the
        /// Photos hub: startUri, PhoneHost's --start), and waits for the first page.</summary>
        public static Host Start(string serverUri = null, string startUri = null)
        {
            if (serverUri != null) UseServer(serverUri);
            var host = new Host();
            Microsoft.Xna.Framework.Game.Exiting += (s, e) => host.Quit();
            lock (MessageBox.Shown) MessageBox.Shown.Clear();
            lock (ToastPrompt.Shown) ToastPrompt.Shown.Clear();
            TaskHost.ClearShown();
            ShellTile.ClearChanged();
            UI.Invoke(() =>
            {
                var type = System.Type.GetType(AppType, true);
                host.App = (Application)Activator.CreateInstance(type);
                host.App.RaiseStartup();
                PhoneApplicationService.Current.RaiseLaunching();
                host.Frame = (PhoneApplicationFrame)type.GetProperty("RootFrame").GetValue(host.App, null);
                host.Frame.Navigate(new Uri(startUri ?? StartPage(), UriKind.Relative));
            });
            host.Settle();
            return host;
        }

        /// <summary>The DefaultTask's NavigationPage of the app manifest, as a rooted relative URI.</summary>
        public static string StartPage()
        {
            var info = Application.GetResourceStream(new Uri(ManifestPath, UriKind.Relative));
            if (info == null) throw new InvalidOperationException("app manifest not found: " + ManifestPath);
            XDocument doc;
            using (info.Stream) doc = XDocument.Load(info.Stream);
            var task = doc.Descendants().First(e => e.Name.LocalName == "DefaultTask");
            string page = (string)task.Attribute("NavigationPage");
            return page.StartsWith("/") ? page : "/" + page;
        }

        public static T OnUI<T>(Func<T> f)
        {
            T result = default(T);
            UI.Invoke(() => { result = f(); });
            return result;
        }

        /// <summary>Waits until the condition (read on the UI thread) holds; false on time-out.</summary>
        public bool WaitUntil(Func<bool> condition, int milliseconds = 15000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(milliseconds);
            while (true)
            {
                UI.WaitForIdle(1000);
                if (OnUI(condition)) return true;
                if (DateTime.UtcNow > end) return false;
                Thread.Sleep(50);
            }
        }

        /// <summary>Waits until the screen stops changing (the UI thread idle and the same text over a
        /// short while), at most a few seconds: network replies arrive on other threads.</summary>
        public void Settle(int milliseconds = 5000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(milliseconds);
            string last = null;
            while (DateTime.UtcNow < end)
            {
                UI.WaitForIdle(1000);
                string now = OnUI(() => Render(false));
                if (now == last) return;
                last = now;
                Thread.Sleep(250);
            }
        }

        /// <summary>Runs one command line; returns what it prints (the screen for show, else an error or "").</summary>
        public string Execute(string line)
        {
            line = (line ?? "").Trim();
            if (line.Length == 0) return "";
            int sp = line.IndexOf(' ');
            string cmd = sp < 0 ? line : line.Substring(0, sp);
            string rest = sp < 0 ? "" : line.Substring(sp + 1).Trim();
            try
            {
                switch (cmd)
                {
                    case "tap": Tap(rest); break;
                    case "hold": Hold(rest); break;
                    case "press": Press(rest, true); break;
                    case "release": Press(rest, false); break;
                    case "type":
                        {
                            int s = rest.IndexOf(' ');
                            Type(s < 0 ? rest : rest.Substring(0, s), s < 0 ? "" : rest.Substring(s + 1));
                            break;
                        }
                    case "appbar": AppBar(int.Parse(rest), false); break;
                    case "menu": AppBar(int.Parse(rest), true); break;
                    case "photo": Photo(rest); break;
                    case "cancel": CancelChooser(); break;
                    case "position": Position(rest); break;
                    case "browse": Browse(rest); break;
                    case "back":
                        if (!OnUI(() => Frame.RaiseBackKeyPress()))
                        {
                            Quit();
                            return "(the app closed)\n";
                        }
                        break;
                    case "show":
                        Settle();
                        return rest.Length > 0 ? OnUI(() => ShowParts(rest)) : OnUI(() => Render(true));
                    case "quit":
                        Quit();
                        return "";
                    default:
                        return "unknown command: " + cmd + " (tap NAME, hold NAME, press NAME, release NAME, type NAME TEXT, appbar N, menu N, photo FILE, cancel, position LAT,LON, browse URL, back, show, quit)\n";
                }
                Settle();
                return "";
            }
            catch (Exception e)
            {
                if (e is System.Reflection.TargetInvocationException && e.InnerException != null) e = e.InnerException;
                return "error: " + e.Message + "\n";
            }
        }

        /// <summary>tap NAME | tap NAME[i] | tap NAME[i] WORD: a named element, item i of a named list
        /// (a pivot or picker: selects it), or the innermost element inside that item named WORD or
        /// showing WORD. A tap is a touch: ManipulationStarted and ManipulationCompleted (no movement)
        /// bubble from the element before its Tap, which a handled manipulation takes the place of, as the
        /// app's items expect (an icon in a row acts on the manipulation and marks it handled; the row acts
        /// on Tap). A button under it clicks either way (the finger's press and release). Then the toolkit's
        /// GestureListener Tap of the element and of its ancestors that have one.</summary>
        public void Tap(string target)
        {
            UI.Invoke(() =>
            {
                var view = Target(target, false);
                if (view == null) return;
                Focus(view);
                var started = new System.Windows.Input.ManipulationStartedEventArgs { ManipulationOrigin = FingerAt };
                view.RaiseManipulationStarted(started);
                var completed = new System.Windows.Input.ManipulationCompletedEventArgs { ManipulationOrigin = FingerAt };
                view.RaiseManipulationCompleted(completed);
                if (!started.Handled && !completed.Handled) view.RaiseTap(Finger());
                else Up(view).OfType<ButtonBase>().FirstOrDefault()?.RaiseClick();
                var gesture = new Microsoft.Phone.Controls.GestureEventArgs(FingerAt);
                foreach (var listener in Up(view).Select(e => e.GetValue(GestureService.GestureListenerProperty) as GestureListener).Where(l => l != null))
                    if (!gesture.Handled) listener.RaiseTap(gesture);
            });
        }

        /// <summary>The element and its ancestors.</summary>
        static IEnumerable<UIElement> Up(UIElement el)
        {
            for (var e = el; e != null; e = System.Windows.Media.VisualTreeHelper.GetParent(e) as UIElement) yield return e;
        }

        /// <summary>The element a finger aims at: NAME, item i of list NAME (the part of it that has a
        /// context menu for hold, a GestureListener for tap), or the innermost element of that item named or showing WORD. Null
        /// when NAME[i] selects a pivot or picker item.</summary>
        UIElement Target(string target, bool hold)
        {
            string word = null;
            int sp = target.IndexOf(' ');
            if (sp > 0) { word = target.Substring(sp + 1).Trim(); target = target.Substring(0, sp); }
            int index = -1;
            int br = target.IndexOf('[');
            if (br > 0 && target.EndsWith("]")) { index = int.Parse(target.Substring(br + 1, target.Length - br - 2)); target = target.Substring(0, br); }
            var el = Find(target);
            if (!Shown(el)) throw new InvalidOperationException(target + " is not shown");
            if (index < 0) return el;
            if (el is Pivot) { ((Pivot)el).SelectedIndex = index; return null; }
            if (el is Selector && !(el is ListBox)) { ((Selector)el).SelectedIndex = index; return null; }
            var items = Items(el);
            if (index >= items.Count) throw new InvalidOperationException(target + " has " + items.Count + " items");
            UIElement item = items[index];
            int part;
            if (word != null && word.StartsWith("#") && int.TryParse(word.Substring(1), out part))
                return Parts(item).ElementAtOrDefault(part) ?? throw new InvalidOperationException(target + "[" + index + "] has no part " + word);
            if (word == null)
                return Visuals(item).FirstOrDefault(v => hold ? ContextMenuService.GetContextMenu(v) != null : v.GetValue(GestureService.GestureListenerProperty) != null) ?? Visuals(item).Skip(1).FirstOrDefault() ?? item;
            Func<UIElement, bool, FrameworkElement> match = (root, self) => Visuals(root).Skip(self ? 0 : 1).OfType<FrameworkElement>()
                .FirstOrDefault(f => IsVisible(f, item) && (f.Name == word || (Describe(f) ?? "").Trim() == word));
            var view = match(item, true) ?? throw new InvalidOperationException("no '" + word + "' in " + target + "[" + index + "]");
            for (var inner = match(view, false); inner != null; inner = match(view, false)) view = inner;
            return view;
        }

        /// <summary>The parts of a list item a finger can aim at: its texts and pictures, in order.</summary>
        static List<FrameworkElement> Parts(UIElement item)
        {
            return Visuals(item).OfType<FrameworkElement>().Where(f => IsVisible(f, item) && (f is Image
                || (f is TextBlock || f is TextBox || f is ButtonBase || f is RichTextBox) && !string.IsNullOrEmpty(Describe(f)))).ToList();
        }

        /// <summary>show NAME[i]: the parts of item i, numbered for tap NAME[i] #k (pictures show nothing else).</summary>
        string ShowParts(string target)
        {
            int br = target.IndexOf('[');
            if (br <= 0 || !target.EndsWith("]")) throw new InvalidOperationException("show NAME[i] shows the parts of a list item");
            int index = int.Parse(target.Substring(br + 1, target.Length - br - 2));
            var items = Items(Find(target.Substring(0, br)));
            if (index >= items.Count) throw new InvalidOperationException(target.Substring(0, br) + " has " + items.Count + " items");
            var parts = Parts(items[index]);
            var sb = new StringBuilder();
            for (int k = 0; k < parts.Count; k++) sb.AppendFormat("  {0} #{1} {2}", target, k, parts[k] is Image ? "(picture)" : Describe(parts[k])).AppendLine();
            return sb.ToString();
        }

        /// <summary>hold NAME | hold NAME[i] [WORD]: a long press (Hold) on the element or item; with
        /// WORD, then a tap on the item of the context menu that opened whose header shows WORD.</summary>
        public void Hold(string target)
        {
            string word = null;
            int sp = target.IndexOf(' ');
            if (sp > 0) { word = target.Substring(sp + 1).Trim(); target = target.Substring(0, sp); }
            UIElement view = null;
            UI.Invoke(() =>
            {
                view = Target(target, true);
                if (view == null) throw new InvalidOperationException(target + " takes no hold");
                view.RaiseHold(Finger());
            });
            if (word == null) return;
            UI.Invoke(() => // after the opened menu's Loaded (queued), which may set its headers
            {
                var opened = Up(view).Select(e => ContextMenuService.GetContextMenu(e)).Where(m => m != null && m.IsOpen);
                var item = opened.SelectMany(m => MenuItems(m)).FirstOrDefault(m => ContentText(m.Header).Trim() == word);
                if (item == null) throw new InvalidOperationException("no context menu item '" + word + "'");
                item.RaiseClick();
            });
        }

        /// <summary>press NAME / release NAME: a finger goes down on the element and stays
        /// (ManipulationStarted), then lifts (ManipulationCompleted), as hold-to-talk wants.</summary>
        public void Press(string target, bool down)
        {
            UI.Invoke(() =>
            {
                var view = Target(target, false);
                if (view == null) throw new InvalidOperationException(target + " takes no press");
                if (down) view.RaiseManipulationStarted(new System.Windows.Input.ManipulationStartedEventArgs { ManipulationOrigin = FingerAt });
                else view.RaiseManipulationCompleted(new System.Windows.Input.ManipulationCompletedEventArgs { ManipulationOrigin = FingerAt });
            });
        }

        /// <summary>The context menus now open on the screen (their owners are on it).</summary>
        IEnumerable<ContextMenu> OpenMenus()
        {
            return Roots().SelectMany(r => Visuals(r)).Select(v => ContextMenuService.GetContextMenu(v)).Where(m => m != null && m.IsOpen).Distinct().ToList();
        }

        static IEnumerable<MenuItem> MenuItems(ContextMenu menu)
        {
            return menu.Items.OfType<MenuItem>().Where(m => m.Visibility == Visibility.Visible);
        }

        /// <summary>Nothing is laid out, so a tap lands where a finger aims: the middle of the 480x800 screen.</summary>
        static System.Windows.Input.GestureEventArgs Finger()
        {
            return new System.Windows.Input.GestureEventArgs(FingerAt);
        }

        static readonly Point FingerAt = new Point(240, 400);

        /// <summary>type NAME TEXT: the user focuses the box and types TEXT in place of what it held.</summary>
        public void Type(string name, string text)
        {
            UI.Invoke(() =>
            {
                var el = Find(name);
                if (!Shown(el)) throw new InvalidOperationException(name + " is not shown");
                Focus(el);
                var box = el as TextBox;
                if (box != null)
                {
                    box.Text = text;
                    box.Select(text.Length, 0);
                    return;
                }
                var pw = el as PasswordBox;
                if (pw != null) { pw.Password = text; return; }
                throw new InvalidOperationException(name + " takes no text");
            });
        }

        /// <summary>appbar N / menu N: the user taps app bar button N or menu item N (from 0).</summary>
        public void AppBar(int index, bool menu)
        {
            UI.Invoke(() =>
            {
                var bar = Page == null ? null : Page.ApplicationBar;
                if (bar == null || !bar.IsVisible) throw new InvalidOperationException("no app bar");
                var list = menu ? bar.MenuItems : bar.Buttons;
                if (index < 0 || index >= list.Count) throw new InvalidOperationException("the app bar has " + list.Count + (menu ? " menu items" : " buttons"));
                var button = list[index] as ApplicationBarIconButton;
                if (button != null) button.RaiseClick();
                else ((ApplicationBarMenuItem)list[index]).RaiseClick();
            });
        }

        /// <summary>photo FILE: the user picks the JPEG FILE in the photo chooser (or takes it with the camera) that waits.</summary>
        public void Photo(string file)
        {
            string path = System.IO.Path.GetFullPath(file);
            var photo = new PhotoResult(TaskResult.OK) { ChosenPhoto = new System.IO.MemoryStream(System.IO.File.ReadAllBytes(path)), OriginalFileName = path };
            if (!TaskHost.Complete(photo)) throw new InvalidOperationException("no photo chooser or camera waits");
        }

        /// <summary>cancel: the user leaves the waiting chooser with the back key.</summary>
        public void CancelChooser()
        {
            if (!TaskHost.Cancel()) throw new InvalidOperationException("no chooser waits");
        }

        /// <summary>position LAT,LON (PhoneHost's --position too): the phone's location service puts the phone there.</summary>
        public static void Position(string latLon)
        {
            string[] parts = latLon.Split(',');
            if (parts.Length != 2) throw new FormatException("position takes LAT,LON");
            var ci = System.Globalization.CultureInfo.InvariantCulture;
            System.Device.Location.GeoCoordinateWatcher.SetPosition(new System.Device.Location.GeoCoordinate(double.Parse(parts[0], ci), double.Parse(parts[1], ci)));
        }

        /// <summary>browse URL: the page's web browser goes to URL (Navigating, then Navigated), as when the user submits a web form in it.</summary>
        public void Browse(string url)
        {
            UI.Invoke(() =>
            {
                var browser = Roots().SelectMany(r => Visuals(r)).OfType<WebBrowser>().FirstOrDefault(b => Shown(b));
                if (browser == null) throw new InvalidOperationException("no web browser is shown");
                browser.Navigate(new Uri(url));
            });
        }

        /// <summary>PhoneHost's --picture FILE: the JPEG is among the phone's pictures (Saved Pictures), where the Photos
        /// hub can share it; returns its FileId ("Saved Pictures/NAME").</summary>
        public static string AddPicture(string file)
        {
            using (var library = new Microsoft.Xna.Framework.Media.MediaLibrary())
            using (var picture = library.SavePicture(System.IO.Path.GetFileName(file), System.IO.File.ReadAllBytes(file)))
                return picture.Album.Name + "/" + picture.Name;
        }

        /// <summary>The app closes (as after the back key on its first page; also when the app closes itself, Game.Exit).</summary>
        public void Quit()
        {
            if (Closed) return;
            Closed = true;
            UI.Invoke(() =>
            {
                Frame.RaiseLeavingApp();
                PhoneApplicationService.Current.RaiseClosing();
                App.RaiseExit();
            });
            if (!UI.CheckAccess()) UI.WaitForIdle(5000);
        }

        void Focus(UIElement el)
        {
            if (ReferenceEquals(el, focused)) return;
            var old = focused;
            focused = el;
            if (old != null) old.RaiseLostFocus();
            if (el is Control) el.RaiseGotFocus();
        }

        /// <summary>A named element on the screen: the page's or an open popup's, visible ones first.</summary>
        public FrameworkElement Find(string name)
        {
            var all = Roots().SelectMany(r => Visuals(r)).OfType<FrameworkElement>().Where(f => f.Name == name).ToList();
            var el = all.FirstOrDefault(f => Roots().Any(r => IsVisible(f, r))) ?? all.FirstOrDefault();
            if (el == null) throw new InvalidOperationException("no element named " + name);
            return el;
        }

        bool Shown(UIElement el)
        {
            return Roots().Any(r => IsVisible(el, r));
        }

        IEnumerable<UIElement> Roots()
        {
            foreach (var p in Popup.OpenPopups) if (p.Child != null) yield return p.Child;
            var page = Frame.Content as UIElement;
            if (page != null) yield return page;
        }

        static IEnumerable<UIElement> Visuals(UIElement root)
        {
            yield return root;
            int n = System.Windows.Media.VisualTreeHelper.GetChildrenCount(root);
            for (int i = 0; i < n; i++)
            {
                var c = System.Windows.Media.VisualTreeHelper.GetChild(root, i) as UIElement;
                if (c == null) continue;
                foreach (var d in Visuals(c)) yield return d;
            }
        }

        static bool IsVisible(UIElement el, UIElement root)
        {
            for (var e = el; e != null; e = System.Windows.Media.VisualTreeHelper.GetParent(e) as UIElement)
            {
                if (e.Visibility == Visibility.Collapsed) return false;
                var item = e as PivotItem;
                var pivot = item == null ? null : ItemsControl.ItemsControlFromItemContainer(item) as Pivot;
                if (pivot != null && !ReferenceEquals(pivot.SelectedItem, item)) return false;
                if (ReferenceEquals(e, root)) return true;
            }
            return false;
        }

        /// <summary>The item views of a list (ItemsControl containers, or a long list's rows).</summary>
        static List<UIElement> Items(UIElement list)
        {
            var ic = list as ItemsControl;
            if (ic != null)
                return Enumerable.Range(0, ic.Items.Count).Select(i => ic.ItemContainerGenerator.ContainerFromIndex(i) as UIElement).Where(c => c != null).ToList();
            var panel = Visuals(list).Skip(1).OfType<Panel>().FirstOrDefault();
            return panel == null ? new List<UIElement>() : panel.Children.ToList();
        }

        static bool IsList(UIElement el)
        {
            return (el is ItemsControl && !(el is Pivot)) || el is LongListSelector || el is LoopingSelector;
        }

        // ---- the screen as text ----

        /// <summary>The page, the status bar's progress text, its visible named elements, lists, app bar, and
        /// (consume: and then forgets) the message boxes, toasts and launchers shown since the last show.</summary>
        public string Render(bool consume)
        {
            var sb = new StringBuilder();
            var page = Frame.Content as PhoneApplicationPage;
            sb.Append("page ").Append(Frame.CurrentSource).AppendLine();
            var tray = page == null ? null : SystemTray.GetProgressIndicator(page);
            if (tray != null && tray.IsVisible && SystemTray.GetIsVisible(page) && !string.IsNullOrEmpty(tray.Text)) sb.AppendLine("status bar: " + tray.Text);
            foreach (var p in Popup.OpenPopups)
                if (p.Child != null) { sb.AppendLine("dialog " + p.Child.GetType().Name); Walk(p.Child, p.Child, sb); }
            if (page != null) Walk(page, page, sb);
            foreach (var m in OpenMenus()) sb.AppendLine("context menu: " + string.Join(" | ", MenuItems(m).Select(i => ContentText(i.Header))));
            var bar = page == null ? null : page.ApplicationBar;
            if (bar != null && bar.IsVisible)
            {
                for (int i = 0; i < bar.Buttons.Count; i++)
                {
                    var b = (IApplicationBarIconButton)bar.Buttons[i];
                    sb.AppendFormat("appbar {0}: {1}{2}", i, b.Text, b.IsEnabled ? "" : " (disabled)").AppendLine();
                }
                for (int i = 0; i < bar.MenuItems.Count; i++)
                {
                    var m = (IApplicationBarMenuItem)bar.MenuItems[i];
                    sb.AppendFormat("menu {0}: {1}{2}", i, m.Text, m.IsEnabled ? "" : " (disabled)").AppendLine();
                }
            }
            List<string> boxes, toasts;
            lock (MessageBox.Shown) { boxes = MessageBox.Shown.ToList(); if (consume) MessageBox.Shown.Clear(); }
            lock (ToastPrompt.Shown) { toasts = ToastPrompt.Shown.ToList(); if (consume) ToastPrompt.Shown.Clear(); }
            var tasks = TaskHost.Shown;
            if (consume) TaskHost.ClearShown();
            var tiles = ShellTile.Changed;
            if (consume) ShellTile.ClearChanged();
            foreach (var m in boxes) sb.AppendLine("message: " + m);
            foreach (var t in toasts) sb.AppendLine("toast: " + t);
            foreach (var t in tasks) sb.AppendLine("task: " + t.GetType().Name);
            foreach (var t in tiles) sb.AppendLine(TileText(t));
            return sb.ToString();
        }

        /// <summary>A Start tile: "tile: URI | TITLE | count N | back TEXT" (what it shows), or "tile deleted: URI".</summary>
        static string TileText(ShellTile tile)
        {
            if (!ShellTile.ActiveTiles.Contains(tile)) return "tile deleted: " + tile.NavigationUri;
            var d = tile.Data as StandardTileData;
            string text = "tile: " + tile.NavigationUri;
            if (!string.IsNullOrEmpty(tile.Data.Title)) text += " | " + tile.Data.Title;
            if (d != null && d.Count > 0) text += " | count " + d.Count;
            if (d != null && !string.IsNullOrEmpty(d.BackContent)) text += " | back " + d.BackContent;
            return text;
        }

        static void Walk(UIElement el, UIElement root, StringBuilder sb)
        {
            if (el.Visibility == Visibility.Collapsed) return;
            var fe = el as FrameworkElement;
            if (fe != null && !string.IsNullOrEmpty(fe.Name) && !ReferenceEquals(el, root))
            {
                string d = Describe(fe);
                if (d != null) sb.Append(fe.Name).Append(": ").AppendLine(d);
            }
            if (IsList(el))
            {
                var items = Items(el);
                for (int i = 0; i < items.Count; i++)
                    sb.AppendFormat("  {0}[{1}] {2}", fe != null ? fe.Name : "", i, ItemText(items[i])).AppendLine();
                return;
            }
            var pivot = el as Pivot;
            if (pivot != null)
            {
                var selected = pivot.SelectedItem as UIElement;
                if (selected != null) Walk(selected, root, sb);
                return;
            }
            int n = System.Windows.Media.VisualTreeHelper.GetChildrenCount(el);
            for (int i = 0; i < n; i++)
            {
                var c = System.Windows.Media.VisualTreeHelper.GetChild(el, i) as UIElement;
                if (c != null) Walk(c, root, sb);
            }
        }

        static string ItemText(UIElement item)
        {
            var parts = new List<string>();
            foreach (var f in Visuals(item).OfType<FrameworkElement>())
            {
                if (!IsVisible(f, item) || IsList(f) && !ReferenceEquals(f, item)) continue;
                if (f is TextBlock || f is TextBox || f is ButtonBase || f is RichTextBox)
                {
                    string d = Describe(f);
                    if (!string.IsNullOrEmpty(d) && (parts.Count == 0 || parts[parts.Count - 1] != d)) parts.Add(d);
                }
            }
            if (parts.Count == 0)
            {
                var cc = item as ContentControl;
                var cp = item as ContentPresenter;
                object content = cc != null ? cc.Content : cp != null ? cp.Content : null;
                if (content != null && !(content is UIElement)) parts.Add(content.ToString());
            }
            return string.Join(" | ", parts);
        }

        /// <summary>What an element shows: text, content, state; null for elements that show nothing of their own.</summary>
        static string Describe(FrameworkElement el)
        {
            var tb = el as TextBlock;
            if (tb != null)
            {
                if (!string.IsNullOrEmpty(tb.Text)) return tb.Text;
                var runs = string.Concat(tb.Inlines.OfType<Run>().Select(r => r.Text));
                return runs.Length > 0 ? runs : null;
            }
            var rich = el as RichTextBox;
            if (rich != null)
            {
                string text = string.Concat(rich.Blocks.OfType<Paragraph>().Select(p => InlineText(p.Inlines)));
                return text.Length > 0 ? text : null;
            }
            var box = el as TextBox;
            if (box != null) return "[" + box.Text + "]";
            var pw = el as PasswordBox;
            if (pw != null) return "[" + new string('*', (pw.Password ?? "").Length) + "]";
            var toggle = el as ToggleButton;
            if (toggle != null) return (toggle.IsChecked == true ? "[x] " : "[ ] ") + ContentText(toggle.Content);
            var button = el as ButtonBase;
            if (button != null) return "(" + ContentText(button.Content) + ")" + (button.IsEnabled ? "" : " disabled");
            var picker = el as Selector;
            if (picker != null && !(picker is ListBox))
            {
                var shown = picker.ItemContainerGenerator.ContainerFromItem(picker.SelectedItem) as UIElement;
                return "< " + (shown != null ? ItemText(shown) : "") + " >";
            }
            var looping = el as LoopingSelector;
            if (looping != null) return "< " + Templated(looping.DataSource == null ? null : looping.DataSource.SelectedItem, looping.ItemTemplate) + " >";
            var pivot = el as Pivot;
            if (pivot != null)
            {
                var item = pivot.SelectedItem as PivotItem;
                string header = item != null ? ContentText(item.Header) : "";
                return "pivot " + pivot.SelectedIndex + " of " + pivot.Items.Count + (header.Length > 0 ? ": " + header : "");
            }
            var cc = el as ContentControl;
            if (cc != null && cc.Content != null && !(cc.Content is UIElement)) return ContentText(cc.Content);
            return null;
        }

        static string InlineText(IEnumerable<Inline> inlines)
        {
            return string.Concat(inlines.Select(i => i is Run ? ((Run)i).Text : i is Span ? InlineText(((Span)i).Inlines) : ""));
        }

        /// <summary>An item as the item template shows it.</summary>
        static string Templated(object item, DataTemplate template)
        {
            var view = template == null || item == null || item is UIElement ? null : template.LoadContent() as FrameworkElement;
            if (view == null) return ContentText(item);
            view.DataContext = item;
            return ItemText(view);
        }

        static string ContentText(object content)
        {
            if (content == null) return "";
            var el = content as UIElement;
            if (el == null) return content.ToString();
            return string.Join(" ", Visuals(el).OfType<FrameworkElement>().Where(f => f is TextBlock).Select(Describe).Where(s => !string.IsNullOrEmpty(s)));
        }
    }
}
