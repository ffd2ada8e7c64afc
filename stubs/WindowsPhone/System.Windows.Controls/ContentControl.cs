// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Controls.ContentControl.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Markup;

namespace System.Windows.Controls
{
    [ContentProperty("Content")]
    public partial class ContentControl : Control
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(ContentControl), new PropertyMetadata(null, OnContentPropertyChanged));
        public static readonly DependencyProperty ContentTemplateProperty = DependencyProperty.Register("ContentTemplate", typeof(DataTemplate), typeof(ContentControl), new PropertyMetadata(null, OnContentTemplatePropertyChanged));

        public object Content { get { return GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }
        public DataTemplate ContentTemplate { get { return (DataTemplate)GetValue(ContentTemplateProperty); } set { SetValue(ContentTemplateProperty, value); } }

        readonly ContentShown shown = new ContentShown();
        internal readonly List<ContentPresenter> Presenters = new List<ContentPresenter>();

        static void OnContentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = (ContentControl)d;
            c.Refresh();
            c.OnContentChanged(e.OldValue, e.NewValue);
        }

        static void OnContentTemplatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ContentControl)d).Refresh();
        }

        protected virtual void OnContentChanged(object oldContent, object newContent) { }

        internal void Refresh()
        {
            if (TemplateRoot != null)
            {
                foreach (var p in Presenters.ToList()) p.Refresh();
                return;
            }
            var old = shown.Element;
            if (shown.Update(Content, ContentTemplate))
            {
                DetachChild(old);
                AttachChild(shown.Element);
            }
        }

        internal override IEnumerable<UIElement> UntemplatedChildren
        {
            get
            {
                if (shown.Element == null) shown.Update(Content, ContentTemplate);
                var el = shown.Element;
                if (el != null && el.VisualParent == null) AttachChild(el);
                return el != null && el.VisualParent == this ? new[] { el } : Enumerable.Empty<UIElement>();
            }
        }

        internal override IEnumerable<UIElement> UntemplatedLogicalChildren
        {
            get { var el = Content as UIElement; return el != null && el.VisualParent == null ? new[] { el } : Enumerable.Empty<UIElement>(); }
        }

        internal override void ReleaseUntemplatedChildren()
        {
            if (shown.Element != null) DetachChild(shown.Element);
        }

        internal override void DetachChildFromTree(UIElement child)
        {
            if (ReferenceEquals(Content, child)) Content = null;
            else DetachChild(child);
        }
    }
}
