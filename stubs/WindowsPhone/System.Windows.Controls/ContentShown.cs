// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Controls.ContentShown.
namespace System.Windows.Controls
{
    /// <summary>What a ContentControl or ContentPresenter shows for its content: the element itself, the
    /// template's content with the content as DataContext, or a TextBlock with the content's text.</summary>
    internal sealed class ContentShown
    {
        object content;
        DataTemplate template;
        bool made;
        internal UIElement Element { get; private set; }

        /// <summary>Brings the shown element up to date; true when it changed.</summary>
        internal bool Update(object newContent, DataTemplate newTemplate)
        {
            if (made && ReferenceEquals(content, newContent) && template == newTemplate) return false;
            var old = Element;
            if (made && !(newContent is UIElement) && !(content is UIElement) && template == newTemplate && Element is FrameworkElement && newTemplate != null)
            {
                content = newContent;
                ((FrameworkElement)Element).DataContext = newContent;
                return false;
            }
            content = newContent;
            template = newTemplate;
            made = true;
            if (newContent is UIElement) Element = (UIElement)newContent;
            else if (newTemplate != null)
            {
                Element = newTemplate.LoadContent() as UIElement;
                var fe = Element as FrameworkElement;
                if (fe != null) fe.DataContext = newContent;
            }
            else if (newContent != null) Element = new TextBlock { Text = newContent.ToString() };
            else Element = null;
            return !ReferenceEquals(old, Element);
        }
    }
}
