// Stands in for the phone toolkit (Windows Phone 7.1 toolkit): Microsoft.Phone.Controls.PinchStartedGestureEventArgs.
namespace Microsoft.Phone.Controls
{
    public partial class PinchStartedGestureEventArgs : GestureEventArgs
    {
        public PinchStartedGestureEventArgs() { }
        public PinchStartedGestureEventArgs(double distance, double angle) { Distance = distance; Angle = angle; }
        public double Distance { get; private set; }
        public double Angle { get; private set; }
    }
}
