using System.Collections.Generic;

namespace Nokia.Maps.Services
{
    /// <summary>
    /// A ride on a transit line from StartStation to EndStation through PassThroughStations.
    /// </summary>
    public class TransitManeuver : RouteManeuver
    {
        public TransitStationInfo StartStation { get; internal set; }

        public TransitStationInfo EndStation { get; internal set; }

        public List<TransitStationInfo> PassThroughStations { get; internal set; }
    }
}
