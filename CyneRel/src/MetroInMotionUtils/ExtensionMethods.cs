/*
 * Maps an element's top-left corner into another element's coordinates by transforming the point
 * (0,0).
 */
using System.Windows;
using System.Windows.Media;

namespace MetroInMotionUtils
{
    public static class ExtensionMethods
    {
        public static Point GetRelativePosition(this UIElement element, UIElement other)
        {
            return element.TransformToVisual(other).Transform(new Point(0, 0));
        }
    }
}
