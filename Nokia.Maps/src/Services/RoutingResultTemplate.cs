/*
 * Data contracts mirror the JSON shape of a routing response so a DataContract serializer can fill
 * them. The nested classes hold routes, legs, maneuvers, segments, transit stations, coordinates
 * and summaries. ToRoute turns one deserialized route into the public Route model. Waypoints
 * become start, end and stopovers. Each leg's maneuvers become typed maneuver objects with running
 * distances, compass headings and their slice of the geometry. The flat shape list becomes the
 * route geometry, and the summary gives length and travel times. The shape list holds latitude and
 * longitude values alternately, so point n sits at indices 2n and 2n+1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Device.Location;
using System.Windows.Media;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Nokia.Maps.Services
{
    /// <summary>
    /// Root object of the routing response. Each entry in routes can be converted on its own with
    /// ToRoute.
    /// </summary>
    [DataContract]
    class RoutingResultTemplate
    {
        /// <summary>Gets or sets the routing result list.
        /// </summary>
        [DataMember]
        public List<RoutingResultTemplateRoutes> routes { get; set; }

        /// <summary>
        /// One route alternative as returned by the service. ToRoute reads waypoints, legs, shape
        /// and summary without null checks, so all four must be present. boundingBox is optional.
        /// </summary>
        [DataContract]
        public class RoutingResultTemplateRoutes
        {
            /// <summary>Gets or sets bounding box.
            /// </summary>
            [DataMember]
            public RoutingResultTemplateRoutesBoundingBox boundingBox { get; set; }

            /// <summary>Gets or sets leg data.
            /// </summary>
            [DataMember]
            public List<RoutingResultTemplateRouteLegs> legs { get; set; }

            /// <summary>Gets or sets shape data.
            /// </summary>
            [DataMember]
            public List<double> shape { get; set; }

            /// <summary>Gets or sets summary information.
            /// </summary>
            [DataMember]
            public RoutingResultTemplateRoutesSummary summary { get; set; }

            /// <summary>Gets or sets waypoint array.
            /// </summary>
            [DataMember]
            public List<RoutingResultTemplateRoutesWaypoints> waypoints { get; set; }

            /// <summary>
            /// Builds a Route in one pass. It sets the endpoints and stopovers first. It then walks
            /// every maneuver of every leg in order, keeping running distance totals. Last it
            /// copies the whole shape and the summary times. Maneuvers are appended in response
            /// order, which is what makes the running distances correct.
            /// </summary>
            public Route ToRoute()
            {
                Route route = new Route();
                // Start and End are only set when there are at least two waypoints. With zero or
                // one waypoint both stay unset.
                if (this.waypoints.Count > 1)
                {
                    var length = this.waypoints.Count;
                    route.Start = new GeoCoordinate(this.waypoints[0].originalPosition.latitude, this.waypoints[0].originalPosition.longitude);
                    route.End = new GeoCoordinate(this.waypoints[length - 1].originalPosition.latitude, this.waypoints[length - 1].originalPosition.longitude);

                    if (length > 2)
                    {
                        // Only waypoints between the first and the last become stopovers. For
                        // example, with 4 waypoints, indices 1 and 2 are added.
                        for (int i = 1; i < length - 1; i++)
                        {
                            route.StopOvers.Add(new GeoCoordinate(this.waypoints[i].originalPosition.latitude, this.waypoints[i].originalPosition.longitude));
                        }
                    }
                }
                      
                // A missing route bounding box leaves Route.BoundingBox unset instead of failing.
                if (this.boundingBox != null)
                {
                    route.BoundingBox = new GeoBoundingBox(this.boundingBox.topLeft.latitude, this.boundingBox.topLeft.longitude, this.boundingBox.bottomRight.latitude, this.boundingBox.bottomRight.longitude);
                }
                // These totals run across all legs and are never reset per leg, so
                // DistanceFromStart counts from the start of the whole route.
                int distanceFromStart = 0;
                int distanceFromPreviousManeuver = 0;
                RouteManeuver maneuver;
                foreach (var l in this.legs)
                {
                    foreach (var m in l.maneuvers)
                    {
                        bool turnManeuver = false;
                        // The order of these substring tests matters. Any action containing "Turn"
                        // is taken first. "RoundaboutExit" must be tested before "Exit", because
                        // it also contains "Exit". Enum.Parse ignores case but throws
                        // ArgumentException when the action names no ActionType member.
                        if (m.action.Contains("Turn"))
                        {
                            maneuver = new TurnManeuver();
                            turnManeuver = true;
                            maneuver.Action = (ActionType)Enum.Parse(typeof(ActionType), m.action, true);
                        }
                        else if (m.action.Contains("RoundaboutExit"))
                        {
                            maneuver = new RoundaboutExitManeuver();
                            maneuver.Action = ActionType.RoundaboutExit;
                            RoundaboutExitManeuver rem = (RoundaboutExitManeuver)maneuver;
                            // Any "right" in the action, in any case, gives Right. Everything
                            // else, including an action with no side at all, gives Left.
                            rem.Direction = m.action.ToLower().Contains("right") ? Direction.Right : Direction.Left;
                            // The exit number is the text after the 14-character "RoundaboutExit".
                            // For example, "rightRoundaboutExit3" yields "3", which becomes 3.
                            // With nothing after it, Convert.ToInt32 of an empty string throws
                            // FormatException.
                            rem.Exit = Convert.ToInt32(m.action.Substring(m.action.IndexOf("RoundaboutExit") + 14));
                        }
                        else if (m.action.Contains("Ramp"))
                        {
                            maneuver = new RampManeuver();
                            maneuver.Action = ActionType.Ramp;
                            RampManeuver rm = (RampManeuver)maneuver;
                            rm.Direction = m.action.ToLower().Contains("right") ? Direction.Right : Direction.Left;
                        }
                        else if (m.action.Contains("Exit"))
                        {
                            maneuver = new ExitManeuver();
                            maneuver.Action = ActionType.Exit;
                            ExitManeuver em = (ExitManeuver)maneuver;
                            em.Direction = m.action.ToLower().Contains("right") ? Direction.Right : Direction.Left;
                        }
                        else if (m.action == "transitTravel")
                        {
                            maneuver = new TransitManeuver();
                            maneuver.Action = ActionType.TransitTravel;
                            TransitManeuver tm = (TransitManeuver)maneuver;
                            // The first station supplies the line details and the start, and the
                            // last station gives the end. With no stations, StartStation,
                            // EndStation and PassThroughStations all stay unset. With one station,
                            // start and end are both built from index 0 and there are no
                            // pass-through stations.
                            int stationCount = m.transitStations.Count;
                            if (stationCount > 0)
                            {
                                tm.StartStation = new TransitStationInfo();
                                tm.StartStation.Name = m.transitStations[0].name;
                                tm.StartStation.Coordinate = new GeoCoordinate(m.transitStations[0].position.latitude, m.transitStations[0].position.longitude);
                                tm.StartStation.LineDestination = m.transitStations[0].line.destination;
                                tm.StartStation.LineName = m.transitStations[0].line.lineName;
                                tm.StartStation.LineStyle = m.transitStations[0].line.lineStyle;
                                Color lineColor = new Color();
                                lineColor.A = 255;
                                // lineForeground is read as "#RRGGBB", taking hex pairs at offsets
                                // 1, 3 and 5, and alpha is forced to 255. For example, "#1A2B3C"
                                // gives R=26, G=43, B=60. A string shorter than 7 characters makes
                                // Substring throw.
                                lineColor.R = Byte.Parse(m.transitStations[0].line.lineForeground.Substring(1, 2), System.Globalization.NumberStyles.HexNumber);
                                lineColor.G = Byte.Parse(m.transitStations[0].line.lineForeground.Substring(3, 2), System.Globalization.NumberStyles.HexNumber);
                                lineColor.B = Byte.Parse(m.transitStations[0].line.lineForeground.Substring(5, 2), System.Globalization.NumberStyles.HexNumber);
                                tm.StartStation.LineColor = lineColor;
                                tm.EndStation = new TransitStationInfo();
                                // The end station only gets a name and a coordinate. Its line
                                // fields and color are left unset.
                                tm.EndStation.Name = m.transitStations[stationCount-1].name;
                                tm.EndStation.Coordinate = new GeoCoordinate(m.transitStations[stationCount-1].position.latitude, m.transitStations[stationCount-1].position.longitude);

                                tm.PassThroughStations = new List<TransitStationInfo>();

                                // Stations strictly between the first and the last are kept as
                                // name and coordinate only. For 5 stations, indices 1 to 3 are
                                // added.
                                for (int i = 1; i < stationCount - 1; i++)
                                {
                                    TransitStationInfo passThroughStation = new TransitStationInfo();
                                    passThroughStation.Name = m.transitStations[i].name;
                                    passThroughStation.Coordinate = new GeoCoordinate(m.transitStations[i].position.latitude, m.transitStations[i].position.longitude);
                                    tm.PassThroughStations.Add(passThroughStation);
                                }
                            }
                        }else if(m.action == "transitChange"){
                            // A transit change reads exactly indices 0 and 1 as the from and to
                            // stations, with full line data and colors for both. It needs at least
                            // two stations, or indexing throws.
                            maneuver = new TransitChangeManeuver();
                            maneuver.Action = ActionType.TransitChange;
                            TransitChangeManeuver tcm = (TransitChangeManeuver)maneuver;
                            tcm.FromStation = new TransitStationInfo();
                            tcm.ToStation = new TransitStationInfo();
                            tcm.FromStation.Name = m.transitStations[0].name;
                            tcm.FromStation.Coordinate = new GeoCoordinate(m.transitStations[0].position.latitude, m.transitStations[0].position.longitude);
                            tcm.FromStation.LineDestination = m.transitStations[0].line.destination;
                            tcm.FromStation.LineName = m.transitStations[0].line.lineName;
                            tcm.FromStation.LineStyle = m.transitStations[0].line.lineStyle;
                            Color lineColor1 = new Color();
                            lineColor1.A = 255;
                            lineColor1.R = Byte.Parse(m.transitStations[0].line.lineForeground.Substring(1, 2), System.Globalization.NumberStyles.HexNumber);
                            lineColor1.G = Byte.Parse(m.transitStations[0].line.lineForeground.Substring(3, 2), System.Globalization.NumberStyles.HexNumber);
                            lineColor1.B = Byte.Parse(m.transitStations[0].line.lineForeground.Substring(5, 2), System.Globalization.NumberStyles.HexNumber);
                            tcm.FromStation.LineColor = lineColor1;
                            tcm.ToStation.Name = m.transitStations[1].name;
                            tcm.ToStation.Coordinate = new GeoCoordinate(m.transitStations[1].position.latitude, m.transitStations[1].position.longitude);
                            tcm.ToStation.LineDestination = m.transitStations[1].line.destination;
                            tcm.ToStation.LineName = m.transitStations[1].line.lineName;
                            tcm.ToStation.LineStyle = m.transitStations[1].line.lineStyle;
                            Color lineColor2 = new Color();
                            lineColor2.A = 255;
                            lineColor2.R = Byte.Parse(m.transitStations[1].line.lineForeground.Substring(1, 2), System.Globalization.NumberStyles.HexNumber);
                            lineColor2.G = Byte.Parse(m.transitStations[1].line.lineForeground.Substring(3, 2), System.Globalization.NumberStyles.HexNumber);
                            lineColor2.B = Byte.Parse(m.transitStations[1].line.lineForeground.Substring(5, 2), System.Globalization.NumberStyles.HexNumber);
                            tcm.ToStation.LineColor = lineColor2;
                        }
                        else
                        {
                            // Any other action string must match an ActionType name, ignoring
                            // case, or Enum.Parse throws.
                            maneuver = new RouteManeuver();
                            maneuver.Action = (ActionType)Enum.Parse(typeof(ActionType), m.action, true);
                        }
                        // Position and bounding box are read for every maneuver without null
                        // checks.
                        maneuver.Coordinate = new GeoCoordinate(m.position.latitude, m.position.longitude);

                        maneuver.BoundingBox = new GeoBoundingBox(m.boundingBox.topLeft.latitude, m.boundingBox.topLeft.longitude, m.boundingBox.bottomRight.latitude, m.boundingBox.bottomRight.longitude);
                        // The distances are the totals before this maneuver's own segment is
                        // added. For example, with segments of 100 and 250, the first maneuver
                        // gets 0/0, the second 100/100 and the third 350/250.
                        maneuver.DistanceFromStart = distanceFromStart;
                        maneuver.DistanceFromPreviousManeuver = distanceFromPreviousManeuver;
                        // Without a segment, the totals do not advance, DistanceToNextManeuver
                        // stays unset and the heading is None. A TurnManeuver also gets its
                        // Direction only inside this branch, so a turn without a segment keeps the
                        // default direction.
                        if (m.segment != null)
                        {
                            maneuver.DistanceToNextManeuver = m.segment.length;
                            distanceFromStart += m.segment.length;
                            distanceFromPreviousManeuver = m.segment.length;
                            int mapOrientation = m.segment.startAngle;
                            maneuver.MapOrientation = mapOrientation;
                            // The angle is sorted into eight 45-degree sectors centered on the
                            // compass points, with upper bounds inclusive. For example, 22 gives
                            // North, 23 gives NorthEast and 90 gives East. Anything above 337 or
                            // at most 22 falls to North, including negative values.
                            if (mapOrientation > 22 && mapOrientation <= 67)
                            {
                                maneuver.MapHeading = Heading.NorthEast;
                            }
                            else if (mapOrientation > 67 && mapOrientation <= 112)
                            {
                                maneuver.MapHeading = Heading.East;
                            }
                            else if (mapOrientation > 112 && mapOrientation <= 157)
                            {
                                maneuver.MapHeading = Heading.SouthEast;
                            }
                            else if (mapOrientation > 157 && mapOrientation <= 202)
                            {
                                maneuver.MapHeading = Heading.South;
                            }
                            else if (mapOrientation > 202 && mapOrientation <= 247)
                            {
                                maneuver.MapHeading = Heading.SouthWest;
                            }
                            else if (mapOrientation > 247 && mapOrientation <= 292)
                            {
                                maneuver.MapHeading = Heading.West;
                            }
                            else if (mapOrientation > 292 && mapOrientation <= 337)
                            {
                                maneuver.MapHeading = Heading.NorthWest;
                            }
                            else
                            {
                                maneuver.MapHeading = Heading.North;
                            }
                            if (turnManeuver)
                            {
                                TurnManeuver tm = ((TurnManeuver)maneuver);
                                tm.Direction = m.action.ToLower().Contains("right") ? Direction.Right : Direction.Left;

                            }
                        }
                        else
                        {
                            maneuver.MapHeading = Heading.None;
                        }

                        // Point indices are doubled to reach the flat shape list, and the end is
                        // exclusive, so lastPoint's own point is not included. For example,
                        // firstPoint 3 and lastPoint 5 read indices 6 to 9, which are points 3 and
                        // 4. An empty shape leaves Geometry unset.
                        if (this.shape.Count > 0)
                        {
                            int start = m.firstPoint * 2;
                            int end = m.lastPoint * 2;
                            maneuver.Geometry = new List<GeoCoordinate>();
                            for (int i = start; i < end; i += 2)
                            {
                                maneuver.Geometry.Add(new GeoCoordinate(this.shape[i], this.shape[i + 1]));
                            }
                        }
                        if (!string.IsNullOrWhiteSpace(m.instruction))
                            maneuver.Instruction = Regex.Replace(m.instruction, "<[^>]*>", string.Empty);
                        maneuver.RouteName = m.toRoadName;
                        maneuver.RouteNumber = m.toRoadNumber;
                        route.Maneuvers.Add(maneuver);
                    }
                }

                // The full route geometry takes every latitude and longitude pair from the shape
                // in order.
                if (this.shape.Count > 0)
                {
                    int count = this.shape.Count;
                    for (int i = 0; i < count; i += 2)
                    {
                        route.Geometry.Add(new GeoCoordinate(this.shape[i], this.shape[i + 1]));
                    }
                }

                // baseTime and trafficTime are treated as seconds, and distance is copied
                // unchanged. summary must be present or this throws.
                route.Length = this.summary.distance;
                route.TravelTime = TimeSpan.FromSeconds(this.summary.baseTime);
                route.TravelTimeWithTraffic = TimeSpan.FromSeconds(this.summary.trafficTime);
                return route;
            }

            /// <summary>
            /// Two opposite corners of a rectangle. ToRoute passes them to GeoBoundingBox as
            /// topLeft latitude and longitude, then bottomRight latitude and longitude.
            /// </summary>
            [DataContract]
            public class RoutingResultTemplateRoutesBoundingBox
            {
                /// <summary>Gets or sets geo coordinate.
                /// </summary>
                [DataMember]
                public RoutingResultTemplateRoutesGeoCoordinate bottomRight { get; set; }

                /// <summary>Gets or sets geo coordinate.
                /// </summary>
                [DataMember]
                public RoutingResultTemplateRoutesGeoCoordinate topLeft { get; set; }
            }

            /// <summary>
            /// One leg of a route. ToRoute reads only its maneuvers list, which must be non-null
            /// for every leg.
            /// </summary>
            [DataContract]
            public class RoutingResultTemplateRouteLegs
            {
                /// <summary>Gets or sets bounding box.
                /// </summary>
                [DataMember]
                public RoutingResultTemplateRoutesBoundingBox boundingBox { get; set; }

                /// <summary>Gets or sets first point.
                /// </summary>
                [DataMember]
                public int firstPoint { get; set; }

                /// <summary>Gets or sets last point.
                /// </summary>
                [DataMember]
                public int lastPoint { get; set; }

                /// <summary>Gets or sets maneuver array.
                /// </summary>
                [DataMember]
                public List<RoutingResultTemplateRouteLegsManeuvers> maneuvers { get; set; }

                /// <summary>Gets or sets summary information.
                /// </summary>
                [DataMember]
                public RoutingResultTemplateRoutesSummary summary { get; set; }

                /// <summary>
                /// One navigation step. The action string decides which maneuver subclass ToRoute
                /// builds. firstPoint and lastPoint are point indices into the route's shape, and
                /// segment supplies the distance to the next step and its start angle.
                /// transitStations is needed only for transitTravel and transitChange actions.
                /// </summary>
                [DataContract]
                public class RoutingResultTemplateRouteLegsManeuvers
                {
                    /// <summary>Gets or sets action.
                    /// </summary>
                    [DataMember]
                    public string action { get; set; }

                    /// <summary>Gets or sets bounding box.
                    /// </summary>
                    [DataMember]
                    public RoutingResultTemplateRoutesBoundingBox boundingBox { get; set; }

                    /// <summary>Gets or sets first point.
                    /// </summary>
                    [DataMember]
                    public int firstPoint { get; set; }

                    /// <summary>Gets or sets last point.
                    /// </summary>
                    [DataMember]
                    public int lastPoint { get; set; }

                    /// <summary>Gets or sets instruction.
                    /// </summary>
                    [DataMember]
                    public string instruction { get; set; }

                    /// <summary>Gets or sets geo coordinate.
                    /// </summary>
                    [DataMember]
                    public RoutingResultTemplateRoutesGeoCoordinate position { get; set; }

                    /// <summary>Gets or sets segment.
                    /// </summary>
                    [DataMember]
                    public RoutingResultTemplateRouteLegsManeuversSegment segment { get; set; }

                    /// <summary>Gets or sets to road name.
                    /// </summary>
                    [DataMember]
                    public string toRoadName { get; set; }

                    /// <summary>Gets or sets to road number.
                    /// </summary>
                    [DataMember]
                    public string toRoadNumber { get; set; }

                    /// <summary>Gets or sets transit station infomation.
                    /// </summary>
                    [DataMember]
                    public List<RoutingResultTemplateRouteLegsManeuversTransitStations> transitStations { get; set; }

                    /// <summary>Gets or sets type.
                    /// </summary>
                    [DataMember]
                    public string type { get; set; }

                    /// <summary>Gets or sets waypoint.
                    /// </summary>
                    [DataMember]
                    public int waypoint { get; set; }

                    /// <summary>
                    /// The stretch of road after a maneuver. ToRoute uses length for the running
                    /// distances and startAngle for the compass heading.
                    /// </summary>
                    [DataContract]
                    public class RoutingResultTemplateRouteLegsManeuversSegment
                    {
                        /// <summary>Gets or sets bounding box.
                        /// </summary>
                        [DataMember]
                        public RoutingResultTemplateRoutesBoundingBox boundingBox { get; set; }

                        /// <summary>Gets or sets first point.
                        /// </summary>
                        [DataMember]
                        public int firstPoint { get; set; }

                        /// <summary>Gets or sets last point.
                        /// </summary>
                        [DataMember]
                        public int lastPoint { get; set; }

                        /// <summary>Gets or sets length.
                        /// </summary>
                        [DataMember]
                        public int length { get; set; }

                        /// <summary>Gets or sets start angle.
                        /// </summary>
                        [DataMember]
                        public int startAngle { get; set; }
                    }

                    /// <summary>
                    /// A station on a transit maneuver. ToRoute always reads name and position, and
                    /// reads line only for the first station of a travel and for both stations of a
                    /// change.
                    /// </summary>
                    [DataContract]
                    public class RoutingResultTemplateRouteLegsManeuversTransitStations
                    {
                        /// <summary>Gets or sets line.
                        /// </summary>
                        [DataMember]
                        public RoutingResultTemplateRouteLegsManeuversTransitStationsLine line { get; set; }

                        /// <summary>Gets or sets name.
                        /// </summary>
                        [DataMember]
                        public string name { get; set; }

                        /// <summary>Gets or sets position.
                        /// </summary>
                        [DataMember]
                        public RoutingResultTemplateRoutesGeoCoordinate position { get; set; }

                        /// <summary>
                        /// Transit line details. lineForeground must be a "#RRGGBB" hex color
                        /// wherever ToRoute reads it.
                        /// </summary>
                        [DataContract]
                        public class RoutingResultTemplateRouteLegsManeuversTransitStationsLine
                        {
                            /// <summary>Gets or sets line destination.
                            /// </summary>
                            [DataMember]
                            public string destination { get; set; }

                            /// <summary>Gets or sets line foreground.
                            /// </summary>
                            [DataMember]
                            public string lineForeground { get; set; }

                            /// <summary>Gets or sets line name.
                            /// </summary>
                            [DataMember]
                            public string lineName { get; set; }

                            /// <summary>Gets or sets line style.
                            /// </summary>
                            [DataMember]
                            public string lineStyle { get; set; }

                        }
                    }
                }

            }

            /// <summary>
            /// A latitude and longitude pair, in the order GeoCoordinate expects.
            /// </summary>
            [DataContract]
            public class RoutingResultTemplateRoutesGeoCoordinate
            {
                /// <summary>Gets or sets latitude.
                /// </summary>
                [DataMember]
                public double latitude { get; set; }

                /// <summary>Gets or sets longitude.
                /// </summary>
                [DataMember]
                public double longitude { get; set; }
            }

            /// <summary>
            /// Route totals. ToRoute copies distance as the length and turns baseTime and
            /// trafficTime, both in seconds, into TimeSpans.
            /// </summary>
            [DataContract]
            public class RoutingResultTemplateRoutesSummary
            {
                /// <summary>Gets or sets base time.
                /// </summary>
                [DataMember]
                public int baseTime { get; set; }

                /// <summary>Gets or sets distance.
                /// </summary>
                [DataMember]
                public int distance { get; set; }

                /// <summary>Gets or sets traffic time.
                /// </summary>
                [DataMember]
                public int trafficTime { get; set; }

            }

            /// <summary>
            /// A requested stop. ToRoute reads only originalPosition, using the first as start, the
            /// last as end and the rest as stopovers.
            /// </summary>
            [DataContract]
            public class RoutingResultTemplateRoutesWaypoints
            {
                /// <summary>Gets or sets matched position.
                /// </summary>
                [DataMember]
                public RoutingResultTemplateRoutesGeoCoordinate matchedPosition { get; set; }

                /// <summary>Gets or sets original position.
                /// </summary>
                [DataMember]
                public RoutingResultTemplateRoutesGeoCoordinate originalPosition { get; set; }

                /// <summary>Gets or sets road side.
                /// </summary>
                [DataMember]
                public string roadSide { get; set; }

            }
        }
    }
}
