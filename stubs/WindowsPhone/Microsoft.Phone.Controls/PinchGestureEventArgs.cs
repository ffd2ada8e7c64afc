// Stands in for the phone toolkit (Windows Phone 7.1 toolkit): Microsoft.Phone.Controls.PinchGestureEventArgs.
namespace Microsoft.Phone.Controls
{
    public partial class PinchGestureEventArgs : GestureEventArgs
    {
        public PinchGestureEventArgs() { }
        public PinchGestureEventArgs(double distanceRatio, double totalAngleDelta) { DistanceRatio = distanceRatio; TotalAngleDelta = totalAngleDelta; }
        public double DistanceRatio { get; private set; }
        public double TotalAngleDelta { get; private set; }
    }
}
