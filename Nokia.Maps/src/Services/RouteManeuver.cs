using System.Collections.Generic;
using System.Device.Location;

namespace Nokia.Maps.Services
{
    /// <summary>
    /// One instruction along a Route, filled from the routing service's reply.
    /// </summary>
    public class RouteManeuver
    {
        /// <summary>
        /// Setters are internal: the library fills a maneuver, and callers only read it.
        /// </summary>
        public ActionType Action { get; internal set; }

        public GeoCoordinate Coordinate { get; internal set; }

        public GeoBoundingBox BoundingBox { get; internal set; }

        public int DistanceFromStart { get; internal set; }

        public int DistanceFromPreviousManeuver { get; internal set; }

        public int DistanceToNextManeuver { get; internal set; }

        public int MapOrientation { get; internal set; }

        public Heading MapHeading { get; internal set; }

        public List<GeoCoordinate> Geometry { get; internal set; }

        public string Instruction { get; internal set; }

        public string RouteName { get; internal set; }

        public string RouteNumber { get; internal set; }
    }
}
