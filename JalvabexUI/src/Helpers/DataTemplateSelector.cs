using System.Windows;
using System.Windows.Controls;

namespace JalvabexUI.Helpers
{
    /// <summary>
    /// Content control that shows its content with the template SelectTemplate picks for it.
    /// </summary>
    public abstract class DataTemplateSelector : ContentControl
    {
        public virtual DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            return null;
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            ContentTemplate = SelectTemplate(newContent, this);
        }
    }
}
