// Stands in for the phone runtime (Silverlight for Windows Phone 7.1): System.Windows.Input.MouseButtonEventArgs.
namespace System.Windows.Input
{
    public sealed partial class MouseButtonEventArgs : MouseEventArgs
    {
        public MouseButtonEventArgs() { }
        public MouseButtonEventArgs(Point position) : base(position) { }
        public bool Handled { get; set; }
        public int ClickCount { get; set; }
    }
}
