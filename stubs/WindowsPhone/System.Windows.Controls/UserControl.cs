// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Controls.UserControl.
namespace System.Windows.Controls
{
    [System.Windows.Markup.ContentProperty("Content")]
    public partial class UserControl : Control
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(UIElement), typeof(UserControl), new PropertyMetadata(null, OnContentPropertyChanged));

        public UIElement Content { get { return (UIElement)GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }

        static void OnContentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var u = (UserControl)d;
            u.DetachChild(e.OldValue as UIElement);
            u.AttachChild(e.NewValue as UIElement);
        }

        internal override System.Collections.Generic.IEnumerable<UIElement> UntemplatedChildren
        {
            get { var c = Content; return c != null ? new[] { c } : new UIElement[0]; }
        }

        internal override void DetachChildFromTree(UIElement child)
        {
            if (ReferenceEquals(Content, child)) Content = null;
            else DetachChild(child);
        }
    }
}
