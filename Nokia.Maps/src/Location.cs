using System.Device.Location;

namespace Nokia.Maps
{
    /// <summary>
    /// A place found by a geocoding query: its position, label, id, address and, when the service
    /// sends one, the box that shows it.
    /// </summary>
    public class Location
    {
        public GeoCoordinate Coordinate { get; set; }

        public string Label { get; set; }

        public string Id { get; set; }

        public Address Address { get; set; }

        public GeoBoundingBox BoundingBox { get; set; }
    }
}
