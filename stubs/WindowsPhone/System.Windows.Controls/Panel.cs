// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Controls.Panel.
using System.Collections.Generic;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows.Controls
{
    [ContentProperty("Children")]
    public abstract partial class Panel : FrameworkElement
    {
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(Brush), typeof(Panel), new PropertyMetadata(null));

        UIElementCollection children;

        public UIElementCollection Children { get { return children ?? (children = new UIElementCollection(this)); } }
        public Brush Background { get { return (Brush)GetValue(BackgroundProperty); } set { SetValue(BackgroundProperty, value); } }
        public bool IsItemsHost { get; internal set; }

        internal override IEnumerable<UIElement> VisualChildren { get { return children ?? (IEnumerable<UIElement>)new UIElement[0]; } }

        internal override void DetachChildFromTree(UIElement child) { Children.Remove(child); }
    }
}
