using System.Windows;
using System.Windows.Media;

namespace JalvabexUI.Helpers
{
    /// <summary>
    /// Visual tree lookups used by list items.
    /// </summary>
    public static class VisualTreeExtensions
    {
        /// <summary>
        /// The nearest ancestor of type T, or null.
        /// </summary>
        public static T GetParent<T>(this DependencyObject element) where T : DependencyObject
        {
            var parent = element != null ? VisualTreeHelper.GetParent(element) : null;
            while (parent != null && !(parent is T))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            return parent as T;
        }

        /// <summary>
        /// The visual state group of that name declared on the element, or null.
        /// </summary>
        public static VisualStateGroup GetVisualStateGroup(this FrameworkElement element, string name)
        {
            foreach (var item in VisualStateManager.GetVisualStateGroups(element))
            {
                var group = item as VisualStateGroup;
                if (group != null && group.Name == name)
                {
                    return group;
                }
            }
            return null;
        }
    }
}
