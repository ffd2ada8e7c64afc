// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Controls.Control.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace System.Windows.Controls
{
    /// <summary>The template (if any) is applied when the control joins the shown tree.</summary>
    public partial class Control : FrameworkElement
    {
        public static readonly DependencyProperty TemplateProperty = DependencyProperty.Register("Template", typeof(ControlTemplate), typeof(Control), new PropertyMetadata(null));
        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register("Foreground", typeof(Brush), typeof(Control), new PropertyMetadata(null));
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(Brush), typeof(Control), new PropertyMetadata(null));
        public static readonly DependencyProperty BorderBrushProperty = DependencyProperty.Register("BorderBrush", typeof(Brush), typeof(Control), new PropertyMetadata(null));
        public static readonly DependencyProperty BorderThicknessProperty = DependencyProperty.Register("BorderThickness", typeof(Thickness), typeof(Control), new PropertyMetadata(new Thickness()));
        public static readonly DependencyProperty PaddingProperty = DependencyProperty.Register("Padding", typeof(Thickness), typeof(Control), new PropertyMetadata(new Thickness()));
        public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Register("FontSize", typeof(double), typeof(Control), new PropertyMetadata(20.0));
        public static readonly DependencyProperty FontFamilyProperty = DependencyProperty.Register("FontFamily", typeof(FontFamily), typeof(Control), new PropertyMetadata(null));
        public static readonly DependencyProperty FontWeightProperty = DependencyProperty.Register("FontWeight", typeof(FontWeight), typeof(Control), new PropertyMetadata(FontWeights.Normal));
        public static readonly DependencyProperty FontStyleProperty = DependencyProperty.Register("FontStyle", typeof(FontStyle), typeof(Control), new PropertyMetadata(FontStyles.Normal));
        public static readonly DependencyProperty FontStretchProperty = DependencyProperty.Register("FontStretch", typeof(FontStretch), typeof(Control), new PropertyMetadata(FontStretches.Normal));
        public static readonly DependencyProperty HorizontalContentAlignmentProperty = DependencyProperty.Register("HorizontalContentAlignment", typeof(HorizontalAlignment), typeof(Control), new PropertyMetadata(HorizontalAlignment.Left));
        public static readonly DependencyProperty VerticalContentAlignmentProperty = DependencyProperty.Register("VerticalContentAlignment", typeof(VerticalAlignment), typeof(Control), new PropertyMetadata(VerticalAlignment.Top));
        /// <summary>
        /// IsEnabled is not tied to the parent here; on the phone a control inside a disabled
        /// control reports false.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register("IsEnabled", typeof(bool), typeof(Control), new PropertyMetadata(true, OnIsEnabledChanged));
        public static readonly DependencyProperty IsTabStopProperty = DependencyProperty.Register("IsTabStop", typeof(bool), typeof(Control), new PropertyMetadata(true));
        public static readonly DependencyProperty TabIndexProperty = DependencyProperty.Register("TabIndex", typeof(int), typeof(Control), new PropertyMetadata(int.MaxValue));
        public static readonly DependencyProperty DefaultStyleKeyProperty = DependencyProperty.Register("DefaultStyleKey", typeof(object), typeof(Control), new PropertyMetadata(null));

        public ControlTemplate Template { get { return (ControlTemplate)GetValue(TemplateProperty); } set { SetValue(TemplateProperty, value); } }
        public Brush Foreground { get { return (Brush)GetValue(ForegroundProperty); } set { SetValue(ForegroundProperty, value); } }
        public Brush Background { get { return (Brush)GetValue(BackgroundProperty); } set { SetValue(BackgroundProperty, value); } }
        public Brush BorderBrush { get { return (Brush)GetValue(BorderBrushProperty); } set { SetValue(BorderBrushProperty, value); } }
        public Thickness BorderThickness { get { return (Thickness)GetValue(BorderThicknessProperty); } set { SetValue(BorderThicknessProperty, value); } }
        public Thickness Padding { get { return (Thickness)GetValue(PaddingProperty); } set { SetValue(PaddingProperty, value); } }
        public double FontSize { get { return (double)GetValue(FontSizeProperty); } set { SetValue(FontSizeProperty, value); } }
        public FontFamily FontFamily { get { return (FontFamily)GetValue(FontFamilyProperty); } set { SetValue(FontFamilyProperty, value); } }
        public FontWeight FontWeight { get { return (FontWeight)GetValue(FontWeightProperty); } set { SetValue(FontWeightProperty, value); } }
        public FontStyle FontStyle { get { return (FontStyle)GetValue(FontStyleProperty); } set { SetValue(FontStyleProperty, value); } }
        public FontStretch FontStretch { get { return (FontStretch)GetValue(FontStretchProperty); } set { SetValue(FontStretchProperty, value); } }
        public HorizontalAlignment HorizontalContentAlignment { get { return (HorizontalAlignment)GetValue(HorizontalContentAlignmentProperty); } set { SetValue(HorizontalContentAlignmentProperty, value); } }
        public VerticalAlignment VerticalContentAlignment { get { return (VerticalAlignment)GetValue(VerticalContentAlignmentProperty); } set { SetValue(VerticalContentAlignmentProperty, value); } }
        public bool IsEnabled { get { return (bool)GetValue(IsEnabledProperty); } set { SetValue(IsEnabledProperty, value); } }
        public bool IsTabStop { get { return (bool)GetValue(IsTabStopProperty); } set { SetValue(IsTabStopProperty, value); } }
        public int TabIndex { get { return (int)GetValue(TabIndexProperty); } set { SetValue(TabIndexProperty, value); } }
        protected object DefaultStyleKey { get { return GetValue(DefaultStyleKeyProperty); } set { SetValue(DefaultStyleKeyProperty, value); } }

        public event DependencyPropertyChangedEventHandler IsEnabledChanged;

        static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = (Control)d;
            var h = c.IsEnabledChanged;
            if (h != null) h(c, e);
        }

        /// <summary>The element the template made, once applied.</summary>
        internal UIElement TemplateRoot { get; private set; }

        public bool ApplyTemplate()
        {
            // Once a root exists it is never replaced, so a later Template change has no effect
            // here; the phone applies the new template on its next layout.
            if (TemplateRoot != null) return false;
            if (Template == null) ApplyDefaultStyle();
            var template = Template;
            if (template == null || template.ContentFactory == null) return false;
            UIElement root;
            try { root = template.ContentFactory() as UIElement; }
            catch (Exception ex)
            {
                Console.Error.WriteLine("Template of " + GetType().Name + " failed: " + ex.Message);
                return false;
            }
            if (root == null) return false;
            MarkTemplated(root);
            ReleaseUntemplatedChildren();
            TemplateRoot = root;
            AttachChild(root);
            foreach (var fe in TemplateParts(root)) fe.OnTemplatedParentAssigned();
            OnApplyTemplate();
            return true;
        }

        static readonly Dictionary<Reflection.Assembly, ResourceDictionary> themes = new Dictionary<Reflection.Assembly, ResourceDictionary>();

        /// <summary>The default style, as the phone finds it: the Style keyed by DefaultStyleKey (a type) in
        /// Themes/generic.xaml of that type's assembly.</summary>
        void ApplyDefaultStyle()
        {
            var key = DefaultStyleKey as Type;
            if (key == null) return;
            ResourceDictionary theme;
            lock (themes)
            {
                if (!themes.TryGetValue(key.Assembly, out theme))
                {
                    string xaml = WindowsPhone.Xaml.XamlLoader.ReadResource(new Uri("/" + key.Assembly.GetName().Name + ";component/Themes/generic.xaml", UriKind.Relative));
                    themes[key.Assembly] = theme = xaml == null ? null : WindowsPhone.Xaml.XamlLoader.Load(xaml, null, key.Assembly) as ResourceDictionary;
                }
            }
            var style = theme == null ? null : theme[key] as Style;
            if (style != null) style.ApplyTo(this);
        }

        void MarkTemplated(UIElement root)
        {
            foreach (var fe in TemplateParts(root)) fe.TemplatedParent = this;
        }

        static IEnumerable<FrameworkElement> TemplateParts(UIElement root)
        {
            var stack = new Stack<UIElement>();
            stack.Push(root);
            while (stack.Count > 0)
            {
                var el = stack.Pop();
                var fe = el as FrameworkElement;
                if (fe != null) yield return fe;
                foreach (var c in el.VisualChildren) stack.Push(c);
            }
        }

        protected DependencyObject GetTemplateChild(string childName)
        {
            var root = TemplateRoot as FrameworkElement;
            if (root == null) return null;
            object o;
            if (root.NameScope != null && root.NameScope.TryGetValue(childName, out o)) return o as DependencyObject;
            return TemplateParts(root).FirstOrDefault(fe => fe.Name == childName);
        }

        /// <summary>
        /// This stub always raises GotFocus and returns true; the phone returns false and moves no
        /// focus when the control is disabled, not a tab stop or not shown.
        /// </summary>
        public bool Focus()
        {
            RaiseGotFocus();
            return true;
        }

        internal override void OnGoingLive()
        {
            base.OnGoingLive();
            ApplyTemplate();
        }

        internal override IEnumerable<UIElement> VisualChildren
        {
            get { return TemplateRoot != null ? new[] { TemplateRoot } : UntemplatedChildren; }
        }

        internal override IEnumerable<UIElement> LogicalAndVisualChildren
        {
            get { return TemplateRoot != null ? new[] { TemplateRoot }.Concat(UntemplatedLogicalChildren) : UntemplatedChildren; }
        }

        /// <summary>The children when no template is applied.</summary>
        internal virtual IEnumerable<UIElement> UntemplatedChildren { get { return Enumerable.Empty<UIElement>(); } }

        /// <summary>Content held by the control while a template shows it elsewhere (FindName still finds it).</summary>
        internal virtual IEnumerable<UIElement> UntemplatedLogicalChildren { get { return Enumerable.Empty<UIElement>(); } }

        /// <summary>Lets go of the untemplated children before the template root comes in.</summary>
        internal virtual void ReleaseUntemplatedChildren() { }

        protected virtual void OnGotFocus(RoutedEventArgs e) { }
        protected virtual void OnLostFocus(RoutedEventArgs e) { }

        protected virtual void OnManipulationDelta(System.Windows.Input.ManipulationDeltaEventArgs e) { }
    }
}
