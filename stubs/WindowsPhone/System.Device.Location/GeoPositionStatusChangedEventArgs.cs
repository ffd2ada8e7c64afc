// Stands in for the phone runtime (Windows Phone 7.1): System.Device.Location.GeoPositionStatusChangedEventArgs.
namespace System.Device.Location
{
    public partial class GeoPositionStatusChangedEventArgs : EventArgs
    {
        public GeoPositionStatusChangedEventArgs(GeoPositionStatus status) { Status = status; }
        public GeoPositionStatus Status { get; private set; }
    }
}
