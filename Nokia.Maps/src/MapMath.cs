using System.Device.Location;
using System.Windows;
using System;

namespace Nokia.Maps
{
    /// <summary>
    /// Static helpers for three jobs. They project into a normalized Mercator space, where x =
    /// longitude/180 and y is the Mercator ordinate divided by pi, so both run about -1..1. They do
    /// great-circle math on a sphere of radius EarthMeanRadius meters. They also supply an
    /// arctangent that Atan, Atan2 and Asin share through Satan.
    /// </summary>
    internal static class MapMath
    {
        /*
         * Math calculations
         * Includes:
        * - Cut
        * - ModulorizeToUnity
        * - Distance
        * - GeoToPixel
        * - PixelToGeo
        * - Atan
        * - Atan2
        * - Asin
        * - GetYFromLatitude
        * - GetXFromLongitude
        * - GetLatitudeFromY
        * - GetLongitudeFromX
        * - GetDistance
        * - GetDestinationPoint
        * - GetPeripheralPoints
    */


        private const double Eps = 0.1,
            EarthMeanRadius = 6371.0072E3,
            LatitudeRange = 85.05113,
            Pi2 = 1.57079632679489661923, /** Pi/2 **/
            Pi4 = 0.785398163397448309616, /** Pi/4 **/
            AtanP0 = 8.96785974036638684128E2,
            AtanP1 = 1.780406316433197370461E3,
            AtanP2 = 1.15302935154048476282E3,
            AtanP3 = 2.6842548195503973794141E2,
            AtanP4 = 1.6153641298230230270913E1,
            AtanQ0 = 8.9678597403663868412780E2,
            AtanQ1 = 2.07933497444540981287275E3,
            AtanQ2 = 1.666783814881633852459639E3,
            AtanQ3 = 5.3626537403121529014168E2,
            AtanQ4 = 5.89569705084446136182E1,
            SQ2P1 = 2.414213562373094923430,
            SQ2M1 = 0.414213562373094923430;


        /// <summary>
        /// Satan only handles non-negative input, so the sign is folded out and reapplied; Atan(0)
        /// yields -Satan(0), which is zero.
        /// </summary>
        public static double Atan(double x)
        {
            return (x > 0) ? Satan(x) : -Satan(-x);
        }

        /*
         *
         * Computes arctan(x/y) and expresses the return value in radians
         *
         * Parameters:
         *
         * x (Input) 	double 	(-Infinity...Infinity)
         * y (Input) 	double 	(-Infinity...Infinity)
         *
         * Returns:
         *
         * The method returns the angle in radians represented by the point in the x-y-plane.
         *
        */
        public static double Atan2(double x, double y)
        {
            // True when y is zero or too small relative to x to change the sum, where x/y would
            // overflow. The result is then ±pi/2, and (0, 0) gives +pi/2.
            if (x + y == x)
            {
                return (x >= 0) ? Pi2 : -Pi2;
            }

            // With a negative y the angle is shifted by ±pi into the left half-plane, so results
            // span -pi..pi.
            if (y < 0)
            {
                return (x >= 0) ? Math.PI - Satan(-x / y) : -Math.PI + Satan(x / y);
            }
            else
            {
                return (x > 0) ? Satan(x / y) : -Satan(-x / y);
            }
        }

        /*
         * Computes arcsin(x) with an range of -pi/2..pi/2
         *
         * Parameters:
        * x (Input) 	double 	(-1.0..1.0)
        *
        * Returns:
        *
        * The method returns the angle in radians with a range from -pi/2 to pi/2 that has the value of x when sine is applied.
        *
        *
        *
        *
        * Notes:
        *
        * None
        */
        public static double Asin(double x)
        {
            // The sign is folded out and restored at the end; |x| > 1 returns NaN rather than
            // throwing.
            double a = 1;

            if (x < 0)
            {
                x = -x;
                a = -1;
            }

            if (x > 1.0)
            {
                return Double.NaN;
            }

            var ai = Math.Sqrt(1 - x * x);

            // Near 1 the square root tends to zero, so the complement form avoids dividing by it;
            // at x = 1, ai is 0 and the result is exactly pi/2.
            if (x > 0.7)
            {
                ai = Pi2 - Atan(ai / x);
            }
            else
            {
                ai = Atan(x / ai);
            }

            return a * ai;
        }

        /*
         *  Calculates the corresponding coordinate in the Mercator projection for a latitude in a normalized projection space
         *
         *  Parameters
         *
         *  phi (Input) - Latitude which has to be projected, clamped to the range of the projection.
         *
         * Returns
        *
        * The projected y coordinate.
        */
        public static double GetYFromLatitude(double phi)
        {
            // The clamp keeps tan finite near the poles; at ±85.05113 the projected y is about ±1,
            // matching x at ±180. Example: phi = 0 gives log(tan(pi/4)) = 0.
            phi = Math.Max(-LatitudeRange, phi);
            phi = Math.Min(LatitudeRange, phi);
            phi = Math.Log(Math.Tan((90.0 + phi) * Math.PI / 360.0)) / Math.PI;
            return phi;
        }

        public static double GetXFromLongitude(double lambda)
        {
            // Example: 90 degrees gives 0.5. No wrapping, so 540 gives 3.
            return lambda / 180.0;
        }

        public static double GetLatitudeFromY(double y)
        {
            // Inverse of GetYFromLatitude: y = 0 gives atan(1) = pi/4, so 360*(pi/4)/pi - 90 = 0.
            // Eps allows a 0.1 degree overshoot before throwing.
            var phi = 360.0 * Atan(Math.Exp(Math.PI * y)) / Math.PI - 90.0;
            if (phi > 90.0 + Eps || phi < -90.0 - Eps)
            {
                throw new ArgumentException("getLatitudeFromY > 90.0 or < -90.0: " + y + "->" + phi);
            }

            return phi;
        }

        public static double GetLongitudeFromX(double x)
        {
            var lambda = 180.0 * x;
            // Only |x| up to 180.1/180 is accepted; larger values throw instead of wrapping.
            if (lambda > 180.0 + Eps || lambda < -180.0 - Eps)
            {
                throw new ArgumentException("getLongitudeFromX > 180.0 or < -180.0: " + x + "->" + lambda);
            }

            return lambda;
        }

        /*
         * If you would like to calculate the distance between two points in meters, use the GetDistance method.
         *
         * Parameters:
         *
         * coord1 (Input) <Location.Geoordinate> (N90.0.....S90.0, W180.0....E180.0):
         * Geographical latitude and longitude pair expressed in degrees.
         *
         * coord2 (Input) <Location.Geocoordinate> (N90.0.....S90.0, W180.0....E180.0)
         *
        *
        * Returns:
        *
        * The distance in meters along the surface of the earth between the two given points.
        *
        *
        * Notes:
        *
        * None
        */
        public static double GetDistance(GeoCoordinate coord1, GeoCoordinate coord2)
        {
            /* The haversine formula is used to calculate the distance. */
            double dLat = SupportClass.DegreesToRadians(coord1.Latitude - coord2.Latitude);
            // Haversine: a stays in 0..1 and Atan2 returns half the central angle. Example: two
            // equator points 1 degree apart give a = 7.615e-5, c = 0.0087266, so about 111,195 m.
            double dLon = SupportClass.DegreesToRadians(coord1.Longitude - coord2.Longitude);
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2) +
                Math.Cos(SupportClass.DegreesToRadians(coord1.Latitude)) * Math.Cos(SupportClass.DegreesToRadians(coord2.Latitude)) *
                Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            var c = Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
            return 2 * c * EarthMeanRadius;
        }

        /*
         *  Returns the destination (GeoCoordinate) which is projected from the given GeoCoordinate along the given heading
         *
         * Parameters:
         *
         * coord (Input) (N90.0.....S90.0, W180.0....E180.0) - geographical latitude and longitude pair expressed in degrees
         * distance (Input) - Distance which has to be added to coord in meters
        * bearing (Input) - bearing in which direction (0..360 degrees)
        *
        *
        * Returns:
        *
        * <System.Device.Location.GeoCoordinate> The result is calculated, normalized and return back in degrees
        *
        */
        public static GeoCoordinate GetDestinationPoint(GeoCoordinate coord, double distance, double bearing)
        {
            /* Converting distance to radiant */
            distance /= EarthMeanRadius;

            /* Converting bearing to radiant */
            bearing = SupportClass.DegreesToRadians(bearing);

            /* Converting latitude and longitude to radiant */
            /* Formulating latitude and longitude needs conversion to radiants */
            double lat1 = SupportClass.DegreesToRadians(coord.Latitude);
            // Distance is now an angle in radians on the sphere.
            double lon1 = SupportClass.DegreesToRadians(coord.Longitude);
            double lat2 = Asin(Math.Sin(lat1) * Math.Cos(distance) + Math.Cos(lat1) * Math.Sin(distance) * Math.Cos(bearing));
            double lon2 = lon1 + Atan2(
                                   Math.Sin(bearing) * Math.Sin(distance) * Math.Cos(lat1),
                                   Math.Cos(distance) - Math.Sin(lat1) * Math.Sin(lat2));
            // Adding 3pi keeps the dividend positive for lon2 above -3pi, since C# % keeps the
            // dividend's sign. Example: 3.3 becomes 12.7248 % 6.2832 - pi = -2.9832.
            lon2 = (lon2 + 3 * Math.PI) % (2 * Math.PI) - Math.PI; // normalise to -180..+180

            /* Convert to degrees and return the normalized <GeoCoordinate> value */
            return new GeoCoordinate(SupportClass.RadiansToDegrees(lat2), SupportClass.RadiansToDegrees(lon2), 0.0);
        }

        /*
         * Returns the peripheral points for the specific distance and steps.
         *
        *
        * Parameters:
        *
        * coord (Input) <System.Device.Location.GeoCoordinate> - Geographical latitude and longitude pair in degrees
        * distance (Input) Distance - Radius of the circle in meters
        * steps (Input) Steps - Number of points, to determine precision of the output
        *
        * Returns:
        *
        * An array of GeoCoordinates representing the peripheral points, closed by repeating the first point.
        *
        * Notes:
        *
        * None
        */
        public static GeoCoordinate[] GetPeripheralPoints(GeoCoordinate coord, double distance, int steps)
        {
            // Returns steps + 1 points, the last equal to the first; steps must be at least 1,
            // because with 0 the closing results[0] throws.
            var results = new System.Collections.Generic.List<object>();
            distance /= EarthMeanRadius;

            /* Formulating latitude and longitude needs conversion to radiants */
            double lat1Rad = SupportClass.DegreesToRadians(coord.Latitude);
            double lon1Rad = SupportClass.DegreesToRadians(coord.Longitude);
            double sinDist = Math.Sin(distance);
            double cosDist = Math.Cos(distance);
            double lat1Cos = Math.Cos(lat1Rad);
            double lat1Sin = Math.Sin(lat1Rad);
            double lat1SinxCosDist = lat1Sin * cosDist;
            double lat1CosxSinDist = lat1Cos * sinDist;
            double lat1SinxSinDist = lat1Sin * sinDist;
            // These products do not depend on teta, so they are computed once outside the loop.
            double lat1CosxCosDist = lat1Cos * cosDist;

            /* Calculate points on the circle */
            for (int i = 0; i < steps; i++)
            {
                // Evenly spaced angles: steps = 4 gives 0, pi/2, pi and 3pi/2.
                double teta = 2 * Math.PI * i / steps;
                // Because of the minus sign, teta = 0 lands due south of the center at latitude
                // lat1 - distance, with the longitude unchanged.
                double sinLat2 = lat1SinxCosDist - lat1CosxSinDist * Math.Cos(teta);
                double t11 = -Math.Sin(teta) * sinDist;
                double t12 = lat1CosxCosDist + lat1SinxSinDist * Math.Cos(teta);
                double t21 = Atan2(t11, t12);
                // t11, t12 and sinLat2 form a unit vector, so cosLat2 is the cosine of the new
                // latitude and lat2Rad is that latitude.
                double cosLat2 = Math.Sqrt(t11 * t11 + t12 * t12);
                double lat2Rad = Atan2(sinLat2, cosLat2);
                double lon2Rad = lon1Rad - t21;

                double lat2 = SupportClass.RadiansToDegrees(lat2Rad);
                double lon2 = SupportClass.RadiansToDegrees(lon2Rad);

                /* The calculations won't give the correct results outside the range 90.0 to -90.0 or -180 to 180.0 wrapping around as seen below */
                if (lon2 < -180.0)
                {
                    lon2 += 360.0;
                }
                else if (lon2 > 180.0)
                {
                    lon2 -= 360.0;
                }

                results.Add(new GeoCoordinate(lat2, lon2, 0.0));
            }

            results.Add(results[0]); /* Closing the circle by appending the peripheral points with the starting point */
            GeoCoordinate[] GeoCoordinates = new GeoCoordinate[results.Count];
            // The list is typed object; CopyTo into a GeoCoordinate array works through array
            // covariance because every element added is a GeoCoordinate.
            results.CopyTo(GeoCoordinates);

            /* Return the peripheral points as a list of GeoCoordinates */
            return GeoCoordinates;
        }

        /// <summary>
        /// Returns the fractional part wrapped into 0..1. Examples: 2.25 gives 0.25, -0.25 and
        /// -1.25 give 0.75, and negative whole numbers give 1.0, not 0.0.
        /// </summary>
        public static double ModulorizeToUnity(double value_Renamed)
        {
            bool invert = false;
            if (value_Renamed < 0)
            {
                invert = true;
                value_Renamed = -value_Renamed;
            }

            value_Renamed = value_Renamed - Math.Floor(value_Renamed);

            if (invert)
            {
                return 1 - value_Renamed;
            }

            return value_Renamed;
        }

        public static double Distance(int x_a, int y_a, int x_b, int y_b)
        {
            double dx = x_b - x_a;
            double dy = y_b - y_a;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        public static double Distance(Point a, Point b)
        {
            return Math.Sqrt(SquareDistance(a,b));
        }

        /// <summary>
        /// Skips the square root, for comparisons where only the order of distances matters.
        /// </summary>
        public static double SquareDistance(Point a, Point b)
        {
            var dx = a.X - b.X;
            var dy = a.Y - b.Y;
            return dx * dx + dy * dy;
        }

        public static double SquareDistanceTo(this Point self, Point b)
        {
            return SquareDistance(self, b);
        }

        public static double SquareLength(this Point self)
        {
            return SquareDistance(new Point(0, 0), self);
        }

        /// <summary>
        /// Maps to a unit square with X from west to east and Y from north (0) to south (1).
        /// Example: (0, 0) gives (0.5, 0.5), and latitude 85.05113 gives Y = 0.
        /// </summary>
        public static Point GeoToPixel(GeoCoordinate coordinate)
        {            
            var pt = new Point
            {
                X = GetXFromLongitude(coordinate.Longitude) + 1.0, 
                Y = GetYFromLatitude(coordinate.Latitude) - 1.0
            };
            pt.X *= 0.5;
            pt.Y *= -0.5;

            return pt;
        }

        public static GeoCoordinate PixelToGeo(Point point)
        {
            // Point is a struct, so scaling the parameter leaves the caller's value untouched.
            // Inputs outside the unit square throw from the two conversions.
            point.X *= 2.0;
            point.Y *= -2.0;
            return new GeoCoordinate(GetLatitudeFromY(point.Y + 1.0), GetLongitudeFromX(point.X - 1.0));
        }

        public static double Cut(double value, double lowerBound, double upperBound)
        {
            return Math.Min(Math.Max(value, lowerBound), upperBound);
        }
                
        public static bool ValueInRange(double value, double min, double max)
        {
            return value >= min && value <= max;
        }

        /// <summary>
        /// Gives the same unit square as GeoToPixel, since 0.5*log((1+sin)/(1-sin)) equals
        /// log(tan(pi/4 + phi/2)), but without a latitude clamp. A null coordinate returns the
        /// top-left corner (0, 0).
        /// </summary>
        public static Point GeoToNormalized(GeoCoordinate coordinate)
        {
            if (coordinate == null)
            {
                return new Point(0.0, 0.0);
            }
            double normalizedLongitude = (coordinate.Longitude + 180.0) / 360.0;
            double sinLatitude = Math.Sin((coordinate.Latitude * Math.PI) / 180.0);
            double normalizedLatitude = 0.5 - Math.Log((1.0 + sinLatitude) / (1.0 - sinLatitude)) / (4.0 * Math.PI);
            // At latitude 90 the log is +infinity, so Y becomes -infinity and then 0; at -90, Y
            // becomes 1.
            return ValidatePoint(new Point { X = normalizedLongitude, Y = normalizedLatitude }); 
        }

        /// <summary>
        /// Only infinities are replaced; finite values outside 0..1 and NaN pass through unchanged.
        /// </summary>
        public static Point ValidatePoint(Point p)
        {
            if (double.IsNegativeInfinity(p.X))
            {
                p.X = 0.0;
            }
            if (double.IsPositiveInfinity(p.X))
            {
                p.X = 1.0;
            }
            if (double.IsNegativeInfinity(p.Y))
            {
                p.Y = 0.0;
            }
            if (double.IsPositiveInfinity(p.Y))
            {
                p.Y = 1.0;
            }
            return p;
        }

        /// <summary>
        /// Inverse of GeoToNormalized; (0.5, 0.5) gives (0, 0). Unlike PixelToGeo it clamps
        /// out-of-range results instead of throwing.
        /// </summary>
        public static GeoCoordinate NormalizedToGeo(Point coordinate)
        {
            var x = coordinate.X - 0.5;
            var y = 0.5 - coordinate.Y;
            var latitude = 90 - 360 * Math.Atan(Math.Exp(-y * 2 * Math.PI)) / Math.PI;
            var longitude = 360 * x;
            latitude = Cut(latitude, -90.0, 90.0);
            longitude = Cut(longitude, -180.0, 180.0);
            return new GeoCoordinate(latitude, longitude);
        }

        /// <summary>
        /// Expects x &gt;= 0. It reduces the argument to |t| &lt;= SQ2M1, the interval Xatan is
        /// built for, using atan x = pi/2 - atan(1/x) and atan x = pi/4 + atan((x-1)/(x+1)).
        /// Example: x = 1 gives pi/4 + Xatan(0) = pi/4.
        /// </summary>
        private static double Satan(double x)
        {
            if (x < SQ2M1)
            {
                /*  0 : SQ2 - 1  */
                return Xatan(x);
            }

            if (x > SQ2P1)
            {
                /* 2.41421356237 : inf  */
                return Pi2 - Xatan(1 / x);
            }

            /* 0.41421356237 : 2.41421356237  */
            return Pi4 + Xatan((x - 1) / (x + 1));
        }

        /// <summary>
        /// Rational approximation x*P(x^2)/Q(x^2); only valid for the reduced range Satan passes
        /// in.
        /// </summary>
        private static double Xatan(double x)
        {
            double x2;
            double pq;

            x2 = x * x;

            pq = (AtanP4 * x2 + AtanP3) * x2 + AtanP2;
            pq = pq * x2 + AtanP1;
            pq = pq * x2 + AtanP0;

            x2 = (((((x2 + AtanQ4) * x2) + AtanQ3) * x2 + AtanQ2) * x2 + AtanQ1) * x2 + AtanQ0;

            pq = pq / x2;
            return pq * x;
        }

    }
}
