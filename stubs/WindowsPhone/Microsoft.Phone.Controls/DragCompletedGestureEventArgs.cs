// Stands in for the phone toolkit (Windows Phone 7.1 toolkit): Microsoft.Phone.Controls.DragCompletedGestureEventArgs.
using System.Windows.Controls;

namespace Microsoft.Phone.Controls
{
    public partial class DragCompletedGestureEventArgs : GestureEventArgs
    {
        public DragCompletedGestureEventArgs() { }

        public DragCompletedGestureEventArgs(double horizontalChange, double verticalChange, Orientation direction, double horizontalVelocity, double verticalVelocity)
        {
            HorizontalChange = horizontalChange;
            VerticalChange = verticalChange;
            Direction = direction;
            HorizontalVelocity = horizontalVelocity;
            VerticalVelocity = verticalVelocity;
        }

        public double HorizontalChange { get; private set; }
        public double VerticalChange { get; private set; }
        public Orientation Direction { get; private set; }
        public double HorizontalVelocity { get; private set; }
        public double VerticalVelocity { get; private set; }
    }
}
