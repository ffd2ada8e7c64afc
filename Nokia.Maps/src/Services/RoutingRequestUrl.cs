/*
 * Turns a RouteConfiguration into a web request for the routing service. CreateRequest first
 * checks every waypoint, then builds the query string: credentials, numbered waypoints, language,
 * a mode string from FillModeString, the unit system and, only for a future start, a departure
 * time. Configuration must be set before CreateRequest is called, because every step reads it.
 */
using System.Globalization;
using System;
using System.Net;
using System.Device.Location;
using System.Linq;
using Nokia.Maps;

namespace Nokia.Maps.Services
{
    //Assist in the building of the request Url for the routing 
    internal class RoutingRequestURL
    {
        public RouteConfiguration Configuration { get; set; }

        public WebRequest CreateRequest()
        {
            // Runs before the loop below so that a null or unknown waypoint throws a clear message
            // before its Latitude is read.
            VerifyWaypoints();

            // Both base addresses get the same "routing" path; only the host choice depends on
            // UseChinaServers.
            var requestURL = new RequestURL(Services.Configuration.UseChinaServers ?  Resources.Uris.RoutingServiceBaseUrlChina                                                  +  "routing" : Resources.Uris.RoutingServiceBaseUrl + "routing");
            requestURL.AppendQuery("app_id", RequestURL.UrlEncode(Services.Configuration.ApplicationId));
            requestURL.AppendQuery("app_code", RequestURL.UrlEncode(Services.Configuration.AuthenticationToken));


            // Waypoints are numbered from 0 in enumeration order, so three points become waypoint0
            // (start), waypoint1 (stopover) and waypoint2 (end).
            int i = 0;
            foreach (var coordinate in Configuration.Waypoints)
            {
                // InvariantCulture keeps the decimal point as ".", so a pair reads "52.5,13.4"; a
                // comma-decimal culture would give "52,5,13,4" and break the comma-separated pair.
                var latitude = coordinate.Latitude.ToString(CultureInfo.InvariantCulture);
                var longitude = coordinate.Longitude.ToString(CultureInfo.InvariantCulture);
                requestURL.AppendQuery("waypoint" + (i++), latitude + "," + longitude);
            }
         
            requestURL.AppendQuery("language", Nokia.Maps.Services.Configuration.PrimaryLanguage);
            requestURL.AppendQuery("mode", FillModeString());
            // The unit system follows the device's current region rather than the configuration.
            requestURL.AppendQuery("metricSystem", RegionInfo.CurrentRegion.IsMetric ? "metric" : "imperial");
            // The departure parameter is sent only when the time is later than now; a past or
            // current time leaves it out.
            if (Configuration.DepartureTime.CompareTo(DateTime.Now) > 0)
            {
                // Written as year-month-day, a literal "T", then 24-hour time to the second, with
                // no zone offset.
                var departureTime = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-ddTHH:mm:ss}", Configuration.DepartureTime);
                requestURL.AppendQuery("departure", departureTime);
            }

            return WebRequest.Create(requestURL.ToString());
        }

        /// <summary>
        /// The message names the waypoint's role by position: index 0 is the start, the last index
        /// is the end, and any other index is a stopover. With a single waypoint, index 0 is
        /// checked first, so it is reported as the start.
        /// </summary>
        private void VerifyWaypoints()
        {
            var waypoints = Configuration.Waypoints.ToArray();
            for (var i = 0; i < waypoints.Length; i++)
            {
                var waypoint = waypoints[i];
                if (waypoint == null)
                {
                    if (i == 0)
                    {
                        throw new InvalidOperationException("Start cannot be null");
                    }
                    if (i + 1 == waypoints.Length)
                    {
                        throw new InvalidOperationException("End cannot be null");
                    }
                    throw new InvalidOperationException("A stopover cannot be null");
                }

                if (waypoint.IsUnknown)
                {
                    if (i == 0)
                    {
                        throw new InvalidOperationException("Start cannot be an unknown coordinate");
                    }
                    if (i + 1 == waypoints.Length)
                    {
                        throw new InvalidOperationException("End cannot be an unknown coordinate");
                    }
                    throw new InvalidOperationException("A stopover cannot be an unknown coordinate");
                }
            }
        }

        /// <summary>
        /// Produces a semicolon-separated mode value: transport type, the lower-cased route type,
        /// then feature:weight pairs.
        /// </summary>
        private string FillModeString()
        {
            /* Building mode string */
            string modeString = string.Empty;
            if (Configuration.TransportMode == RouteTransportMode.Car)
            {
                // Relies on a Car transport mode always coming with a CarRouteConfiguration; any
                // other type makes this cast throw.
                var carConfig = (CarRouteConfiguration)Configuration;
                modeString = "car;";
                modeString += Configuration.RouteType.ToString().ToLower() + ";";
                // Enum values are cast to int, so the number is sent rather than the name, as in
                // "motorway:-2".
                modeString += "boatFerry:" + (int)carConfig.BoatFerry + ";";
                modeString += "motorway:" + (int)carConfig.MotorWay + ";";
                modeString += "park:" + (int)carConfig.Park + ";";
                modeString += "tollroad:" + (int)carConfig.TollRoad + ";";
                modeString += "tunnel:" + (int)carConfig.Tunnel + ";";
                modeString += "railFerry:" + (int)carConfig.RailFerry + ";";
                modeString += "dirtRoad:" + (int)carConfig.DirtRoad;
            }
            else if (Configuration.TransportMode == RouteTransportMode.Transit)
            {
                modeString = "pedestrianWithTransit;";
                modeString += Configuration.RouteType.ToString().ToLower() + ";";
                modeString += "motorway:-2;railFerry:-2";
            }
            else //pedestrian or car with ferry option
            {
                // Any transport mode other than Car or Transit ends up here.
                modeString = "pedestrian;";
                modeString += Configuration.RouteType.ToString().ToLower() + ";";
                modeString += "motorway:-2;railFerry:-2";
            }
            /* End of string building */
            return modeString;
        }
    }
}
