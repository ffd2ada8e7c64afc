// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Input.MouseEventArgs.
namespace System.Windows.Input
{
    public partial class MouseEventArgs : RoutedEventArgs
    {
        public MouseEventArgs() { }
        public MouseEventArgs(Point position) { Position = position; }
        public Point Position { get; set; }
        public Point GetPosition(UIElement relativeTo) { return Position; }
        public StylusDevice StylusDevice { get { return new StylusDevice(); } }
    }
}
