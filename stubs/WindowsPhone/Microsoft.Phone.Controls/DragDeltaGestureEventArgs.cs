// Stands in for the phone toolkit (Windows Phone 7.1 toolkit): Microsoft.Phone.Controls.DragDeltaGestureEventArgs.
using System.Windows.Controls;

namespace Microsoft.Phone.Controls
{
    public partial class DragDeltaGestureEventArgs : GestureEventArgs
    {
        public DragDeltaGestureEventArgs() { }

        public DragDeltaGestureEventArgs(double horizontalChange, double verticalChange, Orientation direction)
        {
            HorizontalChange = horizontalChange;
            VerticalChange = verticalChange;
            Direction = direction;
        }

        public double HorizontalChange { get; private set; }
        public double VerticalChange { get; private set; }
        public Orientation Direction { get; private set; }
    }
}
