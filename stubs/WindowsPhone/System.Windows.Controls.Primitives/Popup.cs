// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Controls.Primitives.Popup.
using System.Collections.Generic;
using System.Windows.Markup;

namespace System.Windows.Controls.Primitives
{
    /// <summary>An open popup shows its Child: a popup outside any tree puts it among the shown popups (OpenPopups).</summary>
    [ContentProperty("Child")]
    public sealed partial class Popup : FrameworkElement
    {
        public static readonly DependencyProperty ChildProperty = DependencyProperty.Register("Child", typeof(UIElement), typeof(Popup), new PropertyMetadata(null, OnChildChanged));
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register("IsOpen", typeof(bool), typeof(Popup), new PropertyMetadata(false, OnIsOpenChanged));
        public static readonly DependencyProperty HorizontalOffsetProperty = DependencyProperty.Register("HorizontalOffset", typeof(double), typeof(Popup), new PropertyMetadata(0.0));
        public static readonly DependencyProperty VerticalOffsetProperty = DependencyProperty.Register("VerticalOffset", typeof(double), typeof(Popup), new PropertyMetadata(0.0));

        static readonly List<Popup> open = new List<Popup>();

        /// <summary>Host hook (not phone API): the popups now open, in the order they opened.</summary>
        public static IList<Popup> OpenPopups { get { lock (open) return open.ToArray(); } }

        public UIElement Child { get { return (UIElement)GetValue(ChildProperty); } set { SetValue(ChildProperty, value); } }
        public bool IsOpen { get { return (bool)GetValue(IsOpenProperty); } set { SetValue(IsOpenProperty, value); } }
        public double HorizontalOffset { get { return (double)GetValue(HorizontalOffsetProperty); } set { SetValue(HorizontalOffsetProperty, value); } }
        public double VerticalOffset { get { return (double)GetValue(VerticalOffsetProperty); } set { SetValue(VerticalOffsetProperty, value); } }

        public event EventHandler Opened;
        public event EventHandler Closed;

        static void OnChildChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var p = (Popup)d;
            p.DetachChild(e.OldValue as UIElement);
            p.AttachChild(e.NewValue as UIElement);
        }

        static void OnIsOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var p = (Popup)d;
            var isOpen = (bool)e.NewValue;
            lock (open)
            {
                if (isOpen) open.Add(p);
                else open.Remove(p);
            }
            if (p.VisualParent == null) p.SetLive(isOpen);
            var h = isOpen ? p.Opened : p.Closed;
            if (h != null) h(p, EventArgs.Empty);
        }

        internal override IEnumerable<UIElement> VisualChildren { get { var c = Child; return c != null ? new[] { c } : new UIElement[0]; } }

        internal override void DetachChildFromTree(UIElement child)
        {
            if (ReferenceEquals(Child, child)) Child = null;
            else DetachChild(child);
        }
    }
}
