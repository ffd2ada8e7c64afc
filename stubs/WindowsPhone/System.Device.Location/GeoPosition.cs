// Stands in for the phone runtime (Windows Phone 7.1): System.Device.Location.GeoPosition<T>.
namespace System.Device.Location
{
    public partial class GeoPosition<T>
    {
        public GeoPosition() : this(DateTimeOffset.MinValue, default(T)) { }

        public GeoPosition(DateTimeOffset timestamp, T position)
        {
            Timestamp = timestamp;
            Location = position;
        }

        public T Location { get; set; }
        public DateTimeOffset Timestamp { get; set; }
    }
}
