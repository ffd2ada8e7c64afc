// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.FrameworkElement.
// DataContext is inherited down the tree; FindName looks in the element's namescope; Loaded fires
// (queued on the UI thread) when the element joins the shown tree.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Input;

namespace System.Windows
{
    public partial class FrameworkElement : UIElement
    {
        public static readonly DependencyProperty DataContextProperty = DependencyProperty.Register("DataContext", typeof(object), typeof(FrameworkElement), new PropertyMetadata(null));
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(FrameworkElement), new PropertyMetadata(""));
        public static readonly DependencyProperty TagProperty = DependencyProperty.Register("Tag", typeof(object), typeof(FrameworkElement), new PropertyMetadata(null));
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.NaN, OnSizePropertyChanged));
        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.NaN, OnSizePropertyChanged));
        public static readonly DependencyProperty MinWidthProperty = DependencyProperty.Register("MinWidth", typeof(double), typeof(FrameworkElement), new PropertyMetadata(0.0));
        public static readonly DependencyProperty MinHeightProperty = DependencyProperty.Register("MinHeight", typeof(double), typeof(FrameworkElement), new PropertyMetadata(0.0));
        public static readonly DependencyProperty MaxWidthProperty = DependencyProperty.Register("MaxWidth", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.PositiveInfinity));
        public static readonly DependencyProperty MaxHeightProperty = DependencyProperty.Register("MaxHeight", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.PositiveInfinity));
        public static readonly DependencyProperty MarginProperty = DependencyProperty.Register("Margin", typeof(Thickness), typeof(FrameworkElement), new PropertyMetadata(new Thickness()));
        public static readonly DependencyProperty HorizontalAlignmentProperty = DependencyProperty.Register("HorizontalAlignment", typeof(HorizontalAlignment), typeof(FrameworkElement), new PropertyMetadata(HorizontalAlignment.Stretch));
        public static readonly DependencyProperty VerticalAlignmentProperty = DependencyProperty.Register("VerticalAlignment", typeof(VerticalAlignment), typeof(FrameworkElement), new PropertyMetadata(VerticalAlignment.Stretch));
        public static readonly DependencyProperty StyleProperty = DependencyProperty.Register("Style", typeof(Style), typeof(FrameworkElement), new PropertyMetadata(null, OnStyleChanged));
        public static readonly DependencyProperty FlowDirectionProperty = DependencyProperty.Register("FlowDirection", typeof(FlowDirection), typeof(FrameworkElement), new PropertyMetadata(FlowDirection.LeftToRight));
        public static readonly DependencyProperty CursorProperty = DependencyProperty.Register("Cursor", typeof(Cursor), typeof(FrameworkElement), new PropertyMetadata(null));
        public static readonly DependencyProperty ActualWidthProperty = DependencyProperty.Register("ActualWidth", typeof(double), typeof(FrameworkElement), new PropertyMetadata(0.0));
        public static readonly DependencyProperty ActualHeightProperty = DependencyProperty.Register("ActualHeight", typeof(double), typeof(FrameworkElement), new PropertyMetadata(0.0));

        static FrameworkElement()
        {
            DataContextProperty.Inherits = true;
        }

        /// <summary>Raised when the effective DataContext changes (own or inherited); used by the binding engine.</summary>
        internal event EventHandler DataContextChangedInternal;

        public object DataContext { get { return GetValue(DataContextProperty); } set { SetValue(DataContextProperty, value); } }
        public string Name { get { return (string)GetValue(NameProperty); } set { SetValue(NameProperty, value); } }
        public object Tag { get { return GetValue(TagProperty); } set { SetValue(TagProperty, value); } }
        public double Width { get { return (double)GetValue(WidthProperty); } set { SetValue(WidthProperty, value); } }
        public double Height { get { return (double)GetValue(HeightProperty); } set { SetValue(HeightProperty, value); } }
        public double MinWidth { get { return (double)GetValue(MinWidthProperty); } set { SetValue(MinWidthProperty, value); } }
        public double MinHeight { get { return (double)GetValue(MinHeightProperty); } set { SetValue(MinHeightProperty, value); } }
        public double MaxWidth { get { return (double)GetValue(MaxWidthProperty); } set { SetValue(MaxWidthProperty, value); } }
        public double MaxHeight { get { return (double)GetValue(MaxHeightProperty); } set { SetValue(MaxHeightProperty, value); } }
        public Thickness Margin { get { return (Thickness)GetValue(MarginProperty); } set { SetValue(MarginProperty, value); } }
        public HorizontalAlignment HorizontalAlignment { get { return (HorizontalAlignment)GetValue(HorizontalAlignmentProperty); } set { SetValue(HorizontalAlignmentProperty, value); } }
        public VerticalAlignment VerticalAlignment { get { return (VerticalAlignment)GetValue(VerticalAlignmentProperty); } set { SetValue(VerticalAlignmentProperty, value); } }
        public Style Style { get { return (Style)GetValue(StyleProperty); } set { SetValue(StyleProperty, value); } }
        public FlowDirection FlowDirection { get { return (FlowDirection)GetValue(FlowDirectionProperty); } set { SetValue(FlowDirectionProperty, value); } }
        public Cursor Cursor { get { return (Cursor)GetValue(CursorProperty); } set { SetValue(CursorProperty, value); } }
        /// <summary>
        /// A plain property that starts null; Silverlight's is a dependency property defaulting to
        /// en-US.
        /// </summary>
        public System.Windows.Markup.XmlLanguage Language { get; set; }

        /// <summary>No layout runs: the set size, else the parent's, else the phone's screen.</summary>
        public double ActualWidth
        {
            get
            {
                if (!double.IsNaN(Width)) return Width;
                var p = VisualParent as FrameworkElement;
                // A live root gives 480, so a child with left and right margins of 12 gets 456.
                // Min, max, alignment and the parent's padding are ignored.
                return p != null ? Math.Max(0, p.ActualWidth - Margin.Left - Margin.Right) : (IsLive ? 480 : 0);
            }
        }

        public double ActualHeight
        {
            get
            {
                if (!double.IsNaN(Height)) return Height;
                var p = VisualParent as FrameworkElement;
                return p != null ? Math.Max(0, p.ActualHeight - Margin.Top - Margin.Bottom) : (IsLive ? 800 : 0);
            }
        }

        ResourceDictionary resources;
        public ResourceDictionary Resources
        {
            get { return resources ?? (resources = new ResourceDictionary { Owner = this }); }
            set { resources = value; if (value != null) value.Owner = this; }
        }

        /// <summary>The parent in the tree (the template's parent for a template root).</summary>
        public DependencyObject Parent { get { return VisualParent; } }

        /// <summary>The control whose template made this element.</summary>
        internal DependencyObject TemplatedParent { get; set; }

        /// <summary>Called on each element of a control's template once the template is applied.</summary>
        internal virtual void OnTemplatedParentAssigned() { }

        public event RoutedEventHandler Loaded;
        public event RoutedEventHandler Unloaded;
        public event SizeChangedEventHandler SizeChanged;
        public event EventHandler LayoutUpdated;
        public event EventHandler<System.Windows.Controls.ValidationErrorEventArgs> BindingValidationError;

        public virtual void OnApplyTemplate() { }

        // ---- namescope ----

        /// <summary>Names registered in this element's namescope (set on the root of a loaded XAML).</summary>
        internal Dictionary<string, object> NameScope { get; set; }

        internal void RegisterName(string name, object scopedElement)
        {
            if (NameScope == null) NameScope = new Dictionary<string, object>();
            NameScope[name] = scopedElement;
        }

        public object FindName(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            FrameworkElement top = this;
            for (var el = this; el != null; el = el.VisualParent as FrameworkElement)
            {
                object o;
                if (el.NameScope != null)
                {
                    if (el.NameScope.TryGetValue(name, out o)) return o;
                    var found = Search(el, name);
                    if (found != null) return found;
                }
                top = el;
            }
            // With no namescope on the way up, the whole tree from the top is searched by Name,
            // which Silverlight's FindName does not do.
            return Search(top, name);
        }

        static FrameworkElement Search(FrameworkElement root, string name)
        {
            var queue = new Queue<UIElement>();
            queue.Enqueue(root);
            while (queue.Count > 0)
            {
                var el = queue.Dequeue();
                var fe = el as FrameworkElement;
                if (fe != null && fe.Name == name) return fe;
                foreach (var c in el is FrameworkElement ? ((FrameworkElement)el).LogicalAndVisualChildren : el.VisualChildren) queue.Enqueue(c);
            }
            return null;
        }

        /// <summary>Children searched by FindName: the tree's children plus content not shown yet.</summary>
        internal virtual IEnumerable<UIElement> LogicalAndVisualChildren { get { return VisualChildren; } }

        // ---- styles ----

        static void OnStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var style = e.NewValue as Style;
            if (style != null) style.ApplyTo((FrameworkElement)d);
        }

        static void OnSizePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var fe = (FrameworkElement)d;
            if (fe.IsLive) fe.Dispatcher.BeginInvoke(() => fe.RaiseSizeChanged(new Size()));
        }

        // ---- tree hooks ----

        internal override void OnPropertyChangedInternal(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChangedInternal(e);
            if (e.Property == DataContextProperty)
            {
                var h = DataContextChangedInternal;
                if (h != null) h(this, EventArgs.Empty);
            }
        }

        internal override void OnLive()
        {
            base.OnLive();
            Dispatcher.BeginInvoke(() =>
            {
                if (!IsLive) return;
                var h = Loaded;
                if (h != null) h(this, new RoutedEventArgs { OriginalSource = this });
                RaiseSizeChanged(new Size());
                // LayoutUpdated fires only once, right after Loaded, since no layout passes run.
                var l = LayoutUpdated;
                if (l != null) l(this, EventArgs.Empty);
            });
        }

        internal override void OnNotLive()
        {
            base.OnNotLive();
            var h = Unloaded;
            if (h != null) h(this, new RoutedEventArgs { OriginalSource = this });
        }

        void RaiseSizeChanged(Size previous)
        {
            var h = SizeChanged;
            // PreviousSize is always empty here; Silverlight passes the size before the change.
            if (h != null) h(this, new SizeChangedEventArgs(previous, new Size(ActualWidth, ActualHeight)));
        }
    }
}
