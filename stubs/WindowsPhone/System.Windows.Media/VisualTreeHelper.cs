// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Media.VisualTreeHelper.
using System.Collections.Generic;
using System.Linq;

namespace System.Windows.Media
{
    /// <summary>Walks the element tree that the stand-in keeps (nothing is drawn, so there is no hit testing by position).</summary>
    public static partial class VisualTreeHelper
    {
        public static int GetChildrenCount(DependencyObject reference)
        {
            var el = reference as UIElement;
            return el == null ? 0 : el.VisualChildren.Count();
        }

        public static DependencyObject GetChild(DependencyObject reference, int childIndex)
        {
            var el = reference as UIElement;
            if (el == null) throw new ArgumentOutOfRangeException("childIndex");
            return el.VisualChildren.ElementAt(childIndex);
        }

        public static DependencyObject GetParent(DependencyObject reference)
        {
            var el = reference as UIElement;
            return el == null ? null : el.VisualParent;
        }

        public static IEnumerable<UIElement> FindElementsInHostCoordinates(Point intersectingPoint, UIElement subtree)
        {
            return Enumerable.Empty<UIElement>();
        }

        public static IEnumerable<UIElement> FindElementsInHostCoordinates(Rect intersectingRect, UIElement subtree)
        {
            return Enumerable.Empty<UIElement>();
        }
    }
}
