// Stands in for the phone toolkit (Windows Phone 7.1 toolkit): Microsoft.Phone.Controls.DragStartedGestureEventArgs.
using System.Windows.Controls;

namespace Microsoft.Phone.Controls
{
    public partial class DragStartedGestureEventArgs : GestureEventArgs
    {
        public DragStartedGestureEventArgs() { }
        public DragStartedGestureEventArgs(Orientation direction) { Direction = direction; }
        public Orientation Direction { get; private set; }
    }
}
