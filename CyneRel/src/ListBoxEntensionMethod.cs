/*
 * Scrolls a ListBox to its top through the first ScrollViewer found in its visual tree.
 */
using System.Windows.Controls;
using CyneRel.Common;

namespace CyneRel
{
    public static class ListBoxEntensionMethod
    {
        public static void ScrollToTop(this ListBox lbx)
        {
            var viewer = FindVisualTreeHelper.FindChildOfType<ScrollViewer>(lbx);
            viewer.ScrollToVerticalOffset(0);
        }
    }
}
