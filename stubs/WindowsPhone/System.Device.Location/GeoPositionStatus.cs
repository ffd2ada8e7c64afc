// Stands in for the phone runtime (Windows Phone 7.1): System.Device.Location.GeoPositionStatus.
namespace System.Device.Location
{
    public enum GeoPositionStatus
    {
        Ready = 0,
        Initializing = 1,
        NoData = 2,
        Disabled = 3,
    }
}
