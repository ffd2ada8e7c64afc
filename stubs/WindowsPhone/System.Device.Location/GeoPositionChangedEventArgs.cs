// Stands in for the phone runtime (Windows Phone 7.1): System.Device.Location.GeoPositionChangedEventArgs<T>.
namespace System.Device.Location
{
    public partial class GeoPositionChangedEventArgs<T> : EventArgs
    {
        public GeoPositionChangedEventArgs(GeoPosition<T> position) { Position = position; }
        public GeoPosition<T> Position { get; private set; }
    }
}
