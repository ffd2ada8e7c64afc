using System.Collections.Generic;
using System.Device.Location;
using System.Globalization;
using Nokia.Maps;
using System;

namespace Nokia.Maps.Services
{
    /// <summary>
    /// Represents a route which has been calculated between a start- and end-point. The route may contain information about stopovers, maneuvers between waypoints and more.  
    /// </summary>
    public class Route
    {        
        /// <summary>
        /// Initial capacity only; the lists start empty.
        /// </summary>
        private readonly List<RouteManeuver> maneuvers = new List<RouteManeuver>(2);
        private readonly List<GeoCoordinate> geometry = new List<GeoCoordinate>(2);
        private readonly List<GeoCoordinate> stopOvers = new List<GeoCoordinate>();

        /// <summary>
        /// Gets the origin of this route. 
        /// </summary>
        /// <value> The starting point. </value>
        public GeoCoordinate Start { get; internal set; }

        /// <summary>
        /// Gets the destination of this route. 
        /// </summary>
        /// <value> The end point. </value>
        public GeoCoordinate End { get; internal set; }

        /// <summary>
        /// Gets a list of stop-over coordinates. 
        /// </summary>
        /// <value> The stopovers. </value>
        public IList<GeoCoordinate> StopOvers
        {
            // Returns the live list, not a copy; adding to it makes ShareUrl throw.
            get { return this.stopOvers; }
        }

        /// <summary>
        /// Gets the bounding box of this route. 
        /// </summary>
        /// <value> The bounding box. </value>
        public GeoBoundingBox BoundingBox { get; internal set; }

        /// <summary>
        /// Gets the route maneuvers. 
        /// </summary>
        /// <value> The route maneuvers. </value>
        public IList<RouteManeuver> Maneuvers
        {
            get { return this.maneuvers; }
        }

        /// <summary>
        /// Gets the geographical course of this route. 
        /// </summary>
        /// <value> The course of this route. </value>
        public IList<GeoCoordinate> Geometry
        {
            get { return this.geometry; }
        }

        /// <summary>
        /// Gets the length of this route in meter. 
        /// </summary>
        /// <value> The length. </value>
        public int Length { get; internal set; }

        /// <summary>
        /// Gets the travel time between the two given waypoints along this route. 
        /// </summary>
        /// <value> The travel time. </value>
        public TimeSpan TravelTime { get; internal set; }

        /// <summary>
        /// Gets the travel time taking current Traffic variations on the route into an account. 
        /// </summary>
        /// <value> The travel time. </value>
        public TimeSpan TravelTimeWithTraffic { get; internal set; }


        /// <summary>
        /// Gets an URl which can be used by map applications to share the route 
        /// </summary>
        /// <value> The share Url. </value>       
        public string ShareUrl
        {
            get
            {
                // Any stopover rejects the share link, since only start and destination are
                // encoded. Start and End must both be set before reading this.
                if (this.StopOvers.Count > 0)
                {
                    throw new InvalidOperationException("Routes with stopovers are not supported");
                }
                var requestURL = new RequestURL(Services.Configuration.UseChinaServers ? Resources.Uris.RouteSharingUrlChina : Resources.Uris.RouteSharingUrl);
                // The invariant culture keeps '.' as the decimal separator, as in the routing
                // request.
                requestURL.AppendQuery("start", Start.Latitude.ToString(CultureInfo.InvariantCulture) + "," + Start.Longitude.ToString(CultureInfo.InvariantCulture));
                requestURL.AppendQuery("destination", End.Latitude.ToString(CultureInfo.InvariantCulture) + "," + End.Longitude.ToString(CultureInfo.InvariantCulture));
                // Always "car", whatever mode the route was calculated with.
                requestURL.AppendQuery("transport_mode", "car");
                return requestURL.ToString();
            }
        }
    }
}
