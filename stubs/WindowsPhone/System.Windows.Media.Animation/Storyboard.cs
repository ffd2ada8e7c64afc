// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Media.Animation.Storyboard.
using System.Linq;
using System.Reflection;
using System.Windows.Markup;

namespace System.Windows.Media.Animation
{
    /// <summary>Nothing is drawn, so a storyboard completes at once: Begin sets each animation's end value
    /// on its target (Storyboard.Target, or TargetName found from the storyboard's owner or the shown tree),
    /// then Completed fires, queued on the UI thread.</summary>
    [ContentProperty("Children")]
    public sealed partial class Storyboard : Timeline
    {
        public static readonly DependencyProperty TargetNameProperty = DependencyProperty.RegisterAttached("TargetName", typeof(string), typeof(Storyboard), new PropertyMetadata(null));
        public static readonly DependencyProperty TargetPropertyProperty = DependencyProperty.RegisterAttached("TargetProperty", typeof(PropertyPath), typeof(Storyboard), new PropertyMetadata(null));
        static readonly DependencyProperty TargetProperty = DependencyProperty.RegisterAttached("Target", typeof(DependencyObject), typeof(Storyboard), new PropertyMetadata(null));

        ClockState state = ClockState.Stopped;

        public Storyboard() { Children = new TimelineCollection(); }

        public TimelineCollection Children { get; private set; }

        /// <summary>The element whose namescope TargetName is looked up in (the XAML loader sets it for resources).</summary>
        internal FrameworkElement Owner { get; set; }

        public static void SetTarget(Timeline timeline, DependencyObject target) { timeline.SetValue(TargetProperty, target); }
        public static void SetTargetName(Timeline element, string name) { element.SetValue(TargetNameProperty, name); }
        public static string GetTargetName(Timeline element) { return (string)element.GetValue(TargetNameProperty); }
        public static void SetTargetProperty(Timeline element, PropertyPath path) { element.SetValue(TargetPropertyProperty, path); }
        public static PropertyPath GetTargetProperty(Timeline element) { return (PropertyPath)element.GetValue(TargetPropertyProperty); }

        /// <summary>
        /// Sets end values at once and reports Filling, where Silverlight animates and reports
        /// Active first.
        /// </summary>
        public void Begin()
        {
            state = ClockState.Filling;
            Apply(this, null, null);
            Dispatcher.BeginInvoke(() => Complete(this));
        }

        static void Complete(Timeline t)
        {
            var sb = t as Storyboard;
            if (sb != null) foreach (var c in sb.Children.ToList()) Complete(c);
            t.RaiseCompleted();
        }

        /// <summary>
        /// Only the state changes: values Begin set stay, unlike Silverlight, where Stop returns
        /// animated properties to their base values.
        /// </summary>
        public void Stop() { state = ClockState.Stopped; }
        /// <summary>
        /// Pause, Resume, Seek, SeekAlignedToLastTick and SkipToFill do nothing in this stub,
        /// because Begin has already set the end values.
        /// </summary>
        public void Pause() { }
        public void Resume() { }
        public void Seek(TimeSpan offset) { }
        public void SeekAlignedToLastTick(TimeSpan offset) { }
        public void SkipToFill() { }
        public ClockState GetCurrentState() { return state; }
        /// <summary>
        /// Always zero here, unlike Silverlight, which reports the elapsed time.
        /// </summary>
        public TimeSpan GetCurrentTime() { return TimeSpan.Zero; }

        void Apply(Timeline t, DependencyObject target, PropertyPath path)
        {
            target = (DependencyObject)t.GetValue(TargetProperty) ?? FindTarget(GetTargetName(t)) ?? target;
            path = GetTargetProperty(t) ?? path;
            var sb = t as Storyboard;
            if (sb != null)
            {
                foreach (var c in sb.Children) Apply(c, target, path);
                return;
            }
            if (target == null || path == null || string.IsNullOrEmpty(path.Path)) return;
            try { SetPathValue(target, path.Path, t); }
            catch (Exception ex) { Console.Error.WriteLine("Storyboard could not set " + path.Path + ": " + ex.Message); }
        }

        DependencyObject FindTarget(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            var owner = Owner;
            if (owner != null) { var o = owner.FindName(name) as DependencyObject; if (o != null) return o; }
            var app = Application.Current;
            var root = app != null ? app.RootVisual as FrameworkElement : null;
            return root != null ? root.FindName(name) as DependencyObject : null;
        }

        static void SetPathValue(DependencyObject target, string path, Timeline t)
        {
            var names = SplitPath(path);
            if (names.Count == 0) return;
            object obj = target;
            for (int i = 0; i < names.Count - 1; i++)
            {
                obj = GetMember(obj, names[i]);
                if (obj == null) return;
            }
            var d = obj as DependencyObject;
            var last = names[names.Count - 1];
            var dp = d != null ? DependencyProperty.Find(d.GetType(), last) : null;
            if (dp != null)
            {
                var v = t.FinalValue(d.GetValue(dp));
                if (v != DependencyProperty.UnsetValue) d.SetValue(dp, v);
                return;
            }
            var prop = obj.GetType().GetProperty(last);
            if (prop != null && prop.CanWrite)
            {
                var v = t.FinalValue(prop.GetValue(obj, null));
                if (v != DependencyProperty.UnsetValue) prop.SetValue(obj, v, null);
            }
        }

        /// <summary>"(UIElement.RenderTransform).(CompositeTransform.Children)[1].X" -> RenderTransform, Children[1], X.</summary>
        static System.Collections.Generic.List<string> SplitPath(string path)
        {
            var names = new System.Collections.Generic.List<string>();
            var cur = new System.Text.StringBuilder();
            int depth = 0;
            foreach (var ch in path)
            {
                if (ch == '(') { depth++; continue; }
                if (ch == ')') { depth--; continue; }
                if (ch == '.' && depth == 0) { Add(names, cur.ToString()); cur.Clear(); continue; }
                cur.Append(ch);
            }
            Add(names, cur.ToString());
            return names;
        }

        static void Add(System.Collections.Generic.List<string> names, string seg)
        {
            seg = seg.Trim();
            if (seg.Length == 0) return;
            var bracket = seg.IndexOf('[');
            var head = bracket >= 0 ? seg.Substring(0, bracket) : seg;
            var tail = bracket >= 0 ? seg.Substring(bracket) : "";
            var dot = head.LastIndexOf('.');
            names.Add((dot >= 0 ? head.Substring(dot + 1) : head) + tail);
        }

        static object GetMember(object obj, string name)
        {
            var bracket = name.IndexOf('[');
            int index = -1;
            if (bracket >= 0) { index = int.Parse(name.Substring(bracket + 1).TrimEnd(']')); name = name.Substring(0, bracket); }
            var prop = obj.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
            object v = prop != null ? prop.GetValue(obj, null) : null;
            if (v == null)
            {
                var d = obj as DependencyObject;
                var dp = d != null ? DependencyProperty.Find(d.GetType(), name) : null;
                if (dp != null) v = d.GetValue(dp);
            }
            if (v != null && index >= 0)
            {
                var list = v as System.Collections.IList;
                if (list == null) { var p = v.GetType().GetProperty("Children"); list = p != null ? p.GetValue(v, null) as System.Collections.IList : null; }
                v = list != null && index < list.Count ? list[index] : null;
            }
            return v;
        }
    }
}
