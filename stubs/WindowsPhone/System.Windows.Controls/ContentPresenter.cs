// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Controls.ContentPresenter.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Markup;

namespace System.Windows.Controls
{
    /// <summary>Shows its Content; inside a ContentControl's template with no Content of its own, the control's.</summary>
    [ContentProperty("Content")]
    public partial class ContentPresenter : FrameworkElement
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(ContentPresenter), new PropertyMetadata(null, OnChanged));
        public static readonly DependencyProperty ContentTemplateProperty = DependencyProperty.Register("ContentTemplate", typeof(DataTemplate), typeof(ContentPresenter), new PropertyMetadata(null, OnChanged));

        public object Content { get { return GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }
        public DataTemplate ContentTemplate { get { return (DataTemplate)GetValue(ContentTemplateProperty); } set { SetValue(ContentTemplateProperty, value); } }

        readonly ContentShown shown = new ContentShown();

        static void OnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ContentPresenter)d).Refresh();
        }

        ContentControl Owner { get { return TemplatedParent as ContentControl; } }

        internal override void OnTemplatedParentAssigned()
        {
            var owner = Owner;
            if (owner != null && !owner.Presenters.Contains(this)) owner.Presenters.Add(this);
            Refresh();
        }

        internal void Refresh()
        {
            var owner = Owner;
            object content = Content;
            var template = ContentTemplate;
            if (owner != null && !HasLocalValue(ContentProperty))
            {
                content = owner.Content;
                if (template == null) template = owner.ContentTemplate;
            }
            var old = shown.Element;
            if (shown.Update(content, template))
            {
                DetachChild(old);
                AttachChild(shown.Element);
            }
        }

        internal override IEnumerable<UIElement> VisualChildren
        {
            get
            {
                if (shown.Element == null) Refresh();
                var el = shown.Element;
                return el != null && el.VisualParent == this ? new[] { el } : Enumerable.Empty<UIElement>();
            }
        }
    }
}
