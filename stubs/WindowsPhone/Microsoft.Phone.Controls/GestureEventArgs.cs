// Stands in for the phone toolkit (Windows Phone 7.1 toolkit): Microsoft.Phone.Controls.GestureEventArgs (the toolkit's, not System.Windows.Input's).
using System;
using System.Windows;

namespace Microsoft.Phone.Controls
{
    public partial class GestureEventArgs : EventArgs
    {
        public GestureEventArgs() { }

        public GestureEventArgs(Point position) { Position = position; }

        internal Point Position { get; set; }

        public object OriginalSource { get; internal set; }
        public bool Handled { get; set; }

        public Point GetPosition(UIElement relativeTo) { return Position; }
    }
}
