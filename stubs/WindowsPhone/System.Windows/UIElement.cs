// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.UIElement.
// Holds the element tree (parent, children), the input events that bubble up the tree, and
// the "live" state: an element is live while its tree's root is Application.Current.RootVisual.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace System.Windows
{
    public partial class UIElement : DependencyObject
    {
        public static readonly DependencyProperty VisibilityProperty = DependencyProperty.Register("Visibility", typeof(Visibility), typeof(UIElement), new PropertyMetadata(Visibility.Visible));
        public static readonly DependencyProperty OpacityProperty = DependencyProperty.Register("Opacity", typeof(double), typeof(UIElement), new PropertyMetadata(1.0));
        public static readonly DependencyProperty IsHitTestVisibleProperty = DependencyProperty.Register("IsHitTestVisible", typeof(bool), typeof(UIElement), new PropertyMetadata(true));
        public static readonly DependencyProperty RenderTransformProperty = DependencyProperty.Register("RenderTransform", typeof(Transform), typeof(UIElement), new PropertyMetadata(null));
        public static readonly DependencyProperty RenderTransformOriginProperty = DependencyProperty.Register("RenderTransformOrigin", typeof(Point), typeof(UIElement), new PropertyMetadata(new Point()));
        public static readonly DependencyProperty ProjectionProperty = DependencyProperty.Register("Projection", typeof(Projection), typeof(UIElement), new PropertyMetadata(null));
        public static readonly DependencyProperty ClipProperty = DependencyProperty.Register("Clip", typeof(Geometry), typeof(UIElement), new PropertyMetadata(null));
        public static readonly DependencyProperty OpacityMaskProperty = DependencyProperty.Register("OpacityMask", typeof(Brush), typeof(UIElement), new PropertyMetadata(null));
        public static readonly DependencyProperty CacheModeProperty = DependencyProperty.Register("CacheMode", typeof(CacheMode), typeof(UIElement), new PropertyMetadata(null));
        public static readonly DependencyProperty AllowDropProperty = DependencyProperty.Register("AllowDrop", typeof(bool), typeof(UIElement), new PropertyMetadata(false));
        public static readonly DependencyProperty UseLayoutRoundingProperty = DependencyProperty.Register("UseLayoutRounding", typeof(bool), typeof(UIElement), new PropertyMetadata(true));

        public Visibility Visibility { get { return (Visibility)GetValue(VisibilityProperty); } set { SetValue(VisibilityProperty, value); } }
        public double Opacity { get { return (double)GetValue(OpacityProperty); } set { SetValue(OpacityProperty, value); } }
        public bool IsHitTestVisible { get { return (bool)GetValue(IsHitTestVisibleProperty); } set { SetValue(IsHitTestVisibleProperty, value); } }
        public Transform RenderTransform { get { return (Transform)GetValue(RenderTransformProperty); } set { SetValue(RenderTransformProperty, value); } }
        public Point RenderTransformOrigin { get { return (Point)GetValue(RenderTransformOriginProperty); } set { SetValue(RenderTransformOriginProperty, value); } }
        public Projection Projection { get { return (Projection)GetValue(ProjectionProperty); } set { SetValue(ProjectionProperty, value); } }
        public Geometry Clip { get { return (Geometry)GetValue(ClipProperty); } set { SetValue(ClipProperty, value); } }
        public Brush OpacityMask { get { return (Brush)GetValue(OpacityMaskProperty); } set { SetValue(OpacityMaskProperty, value); } }
        public CacheMode CacheMode { get { return (CacheMode)GetValue(CacheModeProperty); } set { SetValue(CacheModeProperty, value); } }
        public bool AllowDrop { get { return (bool)GetValue(AllowDropProperty); } set { SetValue(AllowDropProperty, value); } }
        public bool UseLayoutRounding { get { return (bool)GetValue(UseLayoutRoundingProperty); } set { SetValue(UseLayoutRoundingProperty, value); } }

        public Size DesiredSize { get; private set; }
        public Size RenderSize { get { var fe = this as FrameworkElement; return fe != null ? new Size(fe.ActualWidth, fe.ActualHeight) : new Size(); } }

        public event EventHandler<GestureEventArgs> Tap;
        public event EventHandler<GestureEventArgs> DoubleTap;
        public event EventHandler<GestureEventArgs> Hold;
        public event MouseButtonEventHandler MouseLeftButtonDown;
        public event MouseButtonEventHandler MouseLeftButtonUp;
        public event MouseEventHandler MouseMove;
        public event MouseEventHandler MouseEnter;
        public event MouseEventHandler MouseLeave;
        public event EventHandler<MouseEventArgs> LostMouseCapture;
        public event KeyEventHandler KeyDown;
        public event KeyEventHandler KeyUp;
        public event RoutedEventHandler GotFocus;
        public event RoutedEventHandler LostFocus;
        public event EventHandler<ManipulationStartedEventArgs> ManipulationStarted;
        public event EventHandler<ManipulationDeltaEventArgs> ManipulationDelta;
        public event EventHandler<ManipulationCompletedEventArgs> ManipulationCompleted;

        // ---- element tree ----

        internal UIElement VisualParent { get; private set; }

        internal override DependencyObject InheritanceParent { get { return VisualParent; } }

        /// <summary>The element's children in the tree (VisualTreeHelper walks these).</summary>
        internal virtual IEnumerable<UIElement> VisualChildren { get { return Enumerable.Empty<UIElement>(); } }

        /// <summary>True while the element is in the tree under the application's RootVisual.</summary>
        internal bool IsLive { get; private set; }

        internal void AttachChild(UIElement child)
        {
            if (child == null) return;
            if (child.VisualParent != null && child.VisualParent != this) child.VisualParent.DetachChildFromTree(child);
            var olds = child.SnapshotInherited();
            child.VisualParent = this;
            child.NotifyInherited(olds);
            if (IsLive) child.SetLive(true);
        }

        internal void DetachChild(UIElement child)
        {
            if (child == null || child.VisualParent != this) return;
            var olds = child.SnapshotInherited();
            child.VisualParent = null;
            if (child.IsLive) child.SetLive(false);
            child.NotifyInherited(olds);
        }

        /// <summary>Takes the child out of whatever collection or property of this element holds it.</summary>
        internal virtual void DetachChildFromTree(UIElement child) { DetachChild(child); }

        static readonly DependencyProperty[] inheritedProperties = { FrameworkElement.DataContextProperty };

        object[] SnapshotInherited()
        {
            return inheritedProperties.Select(GetValue).ToArray();
        }

        void NotifyInherited(object[] olds)
        {
            for (int i = 0; i < inheritedProperties.Length; i++)
                if (!HasLocalValue(inheritedProperties[i]))
                    NotifyIfChanged(inheritedProperties[i], olds[i], GetValue(inheritedProperties[i]));
        }

        internal override void OnPropertyChangedInternal(DependencyPropertyChangedEventArgs e)
        {
            if (e.Property.Inherits)
            {
                foreach (var c in VisualChildren.ToList())
                    if (c.VisualParent == this && !c.HasLocalValue(e.Property))
                        c.NotifyIfChanged(e.Property, e.OldValue, e.NewValue);
            }
            base.OnPropertyChangedInternal(e);
        }

        internal void SetLive(bool live)
        {
            if (IsLive == live) return;
            IsLive = live;
            if (live) OnGoingLive();
            foreach (var c in VisualChildren.ToList()) c.SetLive(live);
            if (live) OnLive();
            else OnNotLive();
        }

        /// <summary>Before the children go live (controls apply their template here).</summary>
        internal virtual void OnGoingLive() { }
        internal virtual void OnLive() { }
        internal virtual void OnNotLive() { }

        // ---- layout (nothing is drawn) ----

        public void Measure(Size availableSize) { DesiredSize = RenderSize; }
        /// <summary>
        /// Arrange and the three methods below do nothing, so no layout pass ever runs here; in
        /// Silverlight they arrange the element, queue a new measure or arrange, and run the
        /// pending layout.
        /// </summary>
        public void Arrange(Rect finalRect) { }
        public void InvalidateMeasure() { }
        public void InvalidateArrange() { }
        public void UpdateLayout() { }

        /// <summary>
        /// Always an identity transform, whatever the two elements are; Silverlight returns the
        /// transform that maps this element's coordinates into the other's.
        /// </summary>
        public GeneralTransform TransformToVisual(UIElement visual)
        {
            return new MatrixTransform();
        }

        /// <summary>
        /// Always returns true and records no capturing element; Silverlight returns false when
        /// capture cannot be taken, for example while another element holds it.
        /// </summary>
        public bool CaptureMouse() { return true; }
        /// <summary>
        /// Does nothing and never raises LostMouseCapture, which Silverlight raises when capture is
        /// released.
        /// </summary>
        public void ReleaseMouseCapture() { }

        // ---- input raised by a host (public hooks, not phone API) ----

        IEnumerable<UIElement> Route()
        {
            for (var el = this; el != null; el = el.VisualParent) yield return el;
        }

        /// <summary>Host hook: a tap on this element, as a finger would do it: the list item under it is
        /// selected, the button under it clicks, then Tap bubbles up the tree.</summary>
        public void RaiseTap(GestureEventArgs e = null)
        {
            e = e ?? new GestureEventArgs();
            if (e.OriginalSource == null) e.OriginalSource = this;
            var item = Route().OfType<ListBoxItem>().FirstOrDefault();
            if (item != null) item.SelectFromInput();
            var button = Route().OfType<ButtonBase>().FirstOrDefault();
            if (button != null && button.IsEnabled) button.RaiseClick();
            foreach (var el in Route())
            {
                el.OnTap(e);
                var h = el.Tap;
                if (h != null) h(el, e);
                if (e.Handled) break;
            }
        }

        protected virtual void OnTap(GestureEventArgs e) { }
        protected virtual void OnDoubleTap(GestureEventArgs e) { }
        protected virtual void OnHold(GestureEventArgs e) { }

        /// <summary>Host hook: raises DoubleTap, bubbling.</summary>
        public void RaiseDoubleTap(GestureEventArgs e = null)
        {
            e = e ?? new GestureEventArgs();
            if (e.OriginalSource == null) e.OriginalSource = this;
            foreach (var el in Route()) { el.OnDoubleTap(e); var h = el.DoubleTap; if (h != null) h(el, e); if (e.Handled) break; }
        }

        /// <summary>Host hook: raises Hold, bubbling.</summary>
        public void RaiseHold(GestureEventArgs e = null)
        {
            e = e ?? new GestureEventArgs();
            if (e.OriginalSource == null) e.OriginalSource = this;
            foreach (var el in Route()) { el.OnHold(e); var h = el.Hold; if (h != null) h(el, e); if (e.Handled) break; }
        }

        /// <summary>Host hook: raises MouseLeftButtonDown, bubbling.</summary>
        public void RaiseMouseLeftButtonDown(MouseButtonEventArgs e = null)
        {
            e = e ?? new MouseButtonEventArgs();
            if (e.OriginalSource == null) e.OriginalSource = this;
            foreach (var el in Route()) { var h = el.MouseLeftButtonDown; if (h != null) h(el, e); if (e.Handled) break; }
        }

        /// <summary>Host hook: raises MouseLeftButtonUp, bubbling.</summary>
        public void RaiseMouseLeftButtonUp(MouseButtonEventArgs e = null)
        {
            e = e ?? new MouseButtonEventArgs();
            if (e.OriginalSource == null) e.OriginalSource = this;
            foreach (var el in Route()) { var h = el.MouseLeftButtonUp; if (h != null) h(el, e); if (e.Handled) break; }
        }

        /// <summary>Host hook: raises MouseMove, bubbling.</summary>
        public void RaiseMouseMove(MouseEventArgs e = null)
        {
            e = e ?? new MouseEventArgs();
            if (e.OriginalSource == null) e.OriginalSource = this;
            foreach (var el in Route()) { var h = el.MouseMove; if (h != null) h(el, e); }
        }

        /// <summary>Host hook: raises KeyDown, bubbling.</summary>
        public void RaiseKeyDown(KeyEventArgs e)
        {
            if (e.OriginalSource == null) e.OriginalSource = this;
            foreach (var el in Route()) { el.OnKeyDownInternal(e); var h = el.KeyDown; if (h != null) h(el, e); if (e.Handled) break; }
        }

        /// <summary>Host hook: raises KeyUp, bubbling.</summary>
        public void RaiseKeyUp(KeyEventArgs e)
        {
            if (e.OriginalSource == null) e.OriginalSource = this;
            foreach (var el in Route()) { var h = el.KeyUp; if (h != null) h(el, e); if (e.Handled) break; }
        }

        internal virtual void OnKeyDownInternal(KeyEventArgs e) { }

        /// <summary>Host hook: raises GotFocus (bubbling) on this element.</summary>
        public void RaiseGotFocus()
        {
            var e = new RoutedEventArgs { OriginalSource = this };
            foreach (var el in Route()) { var h = el.GotFocus; if (h != null) h(el, e); }
        }

        /// <summary>Host hook: raises LostFocus (bubbling) on this element.</summary>
        public void RaiseLostFocus()
        {
            var e = new RoutedEventArgs { OriginalSource = this };
            foreach (var el in Route()) { var h = el.LostFocus; if (h != null) h(el, e); }
        }

        /// <summary>Host hook: raises ManipulationStarted, bubbling.</summary>
        public void RaiseManipulationStarted(ManipulationStartedEventArgs e)
        {
            if (e.OriginalSource == null) e.OriginalSource = this;
            foreach (var el in Route()) { var h = el.ManipulationStarted; if (h != null) h(el, e); if (e.Handled) break; }
        }

        /// <summary>Host hook: raises ManipulationDelta, bubbling.</summary>
        public void RaiseManipulationDelta(ManipulationDeltaEventArgs e)
        {
            if (e.OriginalSource == null) e.OriginalSource = this;
            foreach (var el in Route()) { var h = el.ManipulationDelta; if (h != null) h(el, e); if (e.Handled) break; }
        }

        /// <summary>Host hook: raises ManipulationCompleted, bubbling.</summary>
        public void RaiseManipulationCompleted(ManipulationCompletedEventArgs e)
        {
            if (e.OriginalSource == null) e.OriginalSource = this;
            foreach (var el in Route()) { var h = el.ManipulationCompleted; if (h != null) h(el, e); if (e.Handled) break; }
        }
    }
}
