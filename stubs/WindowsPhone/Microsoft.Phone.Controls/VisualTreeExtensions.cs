// Stands in for the phone toolkit (Silverlight for Windows Phone Toolkit): VisualTreeExtensions.
// MainUserView reads the pivot's descendants.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Microsoft.Phone.Controls
{
    public static partial class VisualTreeExtensions
    {
        /// <summary>The element's descendants in the visual tree, depth first.</summary>
        public static IEnumerable<DependencyObject> GetVisualDescendants(this DependencyObject element)
        {
            int n = VisualTreeHelper.GetChildrenCount(element);
            for (int i = 0; i < n; i++)
            {
                var child = VisualTreeHelper.GetChild(element, i);
                yield return child;
                foreach (var d in GetVisualDescendants(child)) yield return d;
            }
        }
    }
}
