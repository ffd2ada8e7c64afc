using System.Device.Location;
using System.Windows.Media;

namespace Nokia.Maps.Services
{
    /// <summary>
    /// A transit station and, where the reply names it, the line served there.
    /// </summary>
    public class TransitStationInfo
    {
        public string Name { get; set; }

        public GeoCoordinate Coordinate { get; set; }

        public string LineName { get; set; }

        public string LineDestination { get; set; }

        public string LineStyle { get; set; }

        public Color LineColor { get; set; }
    }
}
