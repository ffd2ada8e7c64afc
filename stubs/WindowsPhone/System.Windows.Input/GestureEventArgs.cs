// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Input.GestureEventArgs.
namespace System.Windows.Input
{
    /// <summary>A host may make one (with a position) to raise Tap/DoubleTap/Hold.</summary>
    public partial class GestureEventArgs : RoutedEventArgs
    {
        public GestureEventArgs() { }
        public GestureEventArgs(Point position) { Position = position; }
        public bool Handled { get; set; }
        /// <summary>Where the touch was, relative to the shown tree's root.</summary>
        public Point Position { get; set; }
        public Point GetPosition(UIElement relativeTo) { return Position; }
    }
}
