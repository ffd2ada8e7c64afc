using System;
using System.Collections.Generic;
using System.Device.Location;

namespace Nokia.Maps.Services
{
    /// <summary>
    /// What a RouteQuery asks for: the waypoints in order (start, stopovers, end), the departure
    /// time, the route type, and the transport mode that each kind of configuration fixes.
    /// </summary>
    public abstract class RouteConfiguration
    {
        public IEnumerable<GeoCoordinate> Waypoints { get; set; }

        public DateTime DepartureTime { get; set; }

        public RouteType RouteType { get; set; }

        internal abstract RouteTransportMode TransportMode { get; }
    }
}
