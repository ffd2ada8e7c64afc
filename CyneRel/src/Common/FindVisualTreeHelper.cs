using System.Windows;
using System.Windows.Media;

namespace CyneRel.Common
{
    public static class FindVisualTreeHelper
    {
        /// <summary>
        /// The first descendant of root of type T, searched depth first in child order; null when
        /// there is none.
        /// </summary>
        public static T FindChildOfType<T>(DependencyObject root) where T : DependencyObject
        {
            if (root == null)
                return null;
            int count = VisualTreeHelper.GetChildrenCount(root);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(root, i);
                T found = child as T ?? FindChildOfType<T>(child);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
