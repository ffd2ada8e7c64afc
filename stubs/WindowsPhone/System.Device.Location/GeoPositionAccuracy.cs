// Stands in for the phone runtime (Windows Phone 7.1): System.Device.Location.GeoPositionAccuracy.
namespace System.Device.Location
{
    public enum GeoPositionAccuracy
    {
        Default = 0,
        High = 1,
    }
}
