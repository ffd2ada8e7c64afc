using System;
using System.Device.Location;

namespace Nokia.Maps
{
    /// <summary>
    /// Defines a geographic rectangle.
    /// </summary>
    public sealed class GeoBoundingBox : IEquatable<GeoBoundingBox>
    {
        /// <summary>
        /// Default per-coordinate tolerance in degrees used by Equals.
        /// </summary>
        private const double Epsilon = 1.0e-11;

        private readonly GeoCoordinate bottomRight;
        private readonly GeoCoordinate topLeft;

        /// <param name="topLeftLatitude">Top left corner's latitude in degrees [-90..90]. </param>
        /// <param name="topLeftLongitude">Top left corner's longitude in degrees [-180..180]. </param>
        /// <param name="bottomRightLatitude">Bottom right corner's latitude in degrees [-90..90]. </param>
        /// <param name="bottomRightLongitude">Bottom right corner's longitude in degrees [-180..180]. </param>
        public GeoBoundingBox(double topLeftLatitude, double topLeftLongitude, double bottomRightLatitude, double bottomRightLongitude)
            : this(new GeoCoordinate(topLeftLatitude, topLeftLongitude), new GeoCoordinate(bottomRightLatitude, bottomRightLongitude))
        {
        }

        /// <param name="topLeft">Top left corner geo coordinates. </param>
        /// <param name="bottomRight">Bottom right corner geo coordinates. </param>
        public GeoBoundingBox(GeoCoordinate topLeft, GeoCoordinate bottomRight)
        {
            if (topLeft == null)
            {
                throw new ArgumentNullException("topLeft");
            }

            if (bottomRight == null)
            {
                throw new ArgumentNullException("bottomRight");
            }

            if (topLeft.IsUnknown)
            {
                throw new ArgumentException("Top left corner geo coordinate cannot be 'unknown'", "topLeft");
            }

            if (bottomRight.IsUnknown)
            {
                throw new ArgumentException("Bottom right corner geo coordinate cannot be 'unknown'", "bottomRight");
            }

            // Equal latitudes are allowed, giving a box of zero height.
            if (topLeft.Latitude < bottomRight.Latitude)
            {
                throw new ArgumentException("Top left latitude must be greater or equal to bottom left latitude");
            }

            this.topLeft = topLeft;
            this.bottomRight = bottomRight;
        }

        /// <summary>
        /// Gets the lower right corner. 
        /// </summary>
        /// <value> The lower right corner. </value>
        public GeoCoordinate BottomRight
        {
            get { return this.bottomRight; }
        }

        /// <summary>
        /// Gets the upper left corner. 
        /// </summary>
        /// <value> The upper left corner. </value>
        public GeoCoordinate TopLeft
        {
            get { return this.topLeft; }
        }

        /// <summary>
        /// Gets the center of the bounding box. 
        /// </summary>
        /// <value> The center of the bounding box. </value>
        public GeoCoordinate Center
        {
            // Recomputed on every read through ComputeBox, with nothing cached.
            get
            {
                GeoCoordinate center;
                double height;
                double width;
                ComputeBox(this.TopLeft, this.BottomRight, out center, out height, out width);
                return center;
            }
        }

        /// <summary>
        /// Gets the width of the bounding box.
        /// </summary>
        /// <value> The width. </value>
        public double Width
        {
            get
            {
                GeoCoordinate center;
                double height;
                double width;
                ComputeBox(this.TopLeft, this.BottomRight, out center, out height, out width);
                return width;
            }
        }

        /// <summary>
        /// Gets the height of the bounding box.
        /// </summary>
        /// <value> The height. </value>
        public double Height
        {
            // Never negative, given the constructor's latitude rule.
            get { return this.topLeft.Latitude - this.bottomRight.Latitude; }
        }

        /// <summary>
        /// Checks if <paramref name="coordinate"/> is located within the boundaries defined by this <see cref="GeoBoundingBox"/> instance.
        /// </summary>
        /// <param name="coordinate"> The coordinate to check. </param>
        /// <returns> <value>true</value> if <paramref name="coordinate"/> is within the boundaries defined by this <see cref="GeoBoundingBox"/> instance; <value>false</value> otherwise. </returns>
        /// <seealso cref="Contains(Nokia.Maps.GeoBoundingBox)"/>
        public bool Contains(GeoCoordinate coordinate)
        {
            if (object.ReferenceEquals(coordinate, null))
            {
                throw new ArgumentNullException("coordinate");
            }

            if (coordinate.IsUnknown)
            {
                throw new ArgumentException("Unknown coordinate", "coordinate");
            }

            GeoCoordinate nbCenter;
            double nbHeight;
            double nbWidth;
            // The point is inside when its offset from the center is within half the height and
            // half the width, edges included. Example: top-left (10, 170) and bottom-right (0,
            // -170) give a center at longitude 180 and width 20; longitude -175 is 5 away, so it
            // is contained.
            ComputeBox(this.TopLeft, this.BottomRight, out nbCenter, out nbHeight, out nbWidth);

            double height;
            double width;
            ComputeBoxDimensions(nbCenter, coordinate, out height, out width);
            width = Math.Min(width, 360 - width);
            return height <= (nbHeight * 0.5) && width <= (nbWidth * 0.5);
        }

        /// <summary>
        /// Checks if <paramref name="box"/> is contained by this <see cref="GeoBoundingBox"/> instance.
        /// </summary>
        /// <param name="box"> The geobox to check. </param>
        /// <returns> <value>true</value> if <paramref name="box"/> is contained by this <see cref="GeoBoundingBox"/> instance; <value>false</value> otherwise. </returns>
        /// <seealso cref="Contains(System.Device.Location.GeoCoordinate)"/> 
        public bool Contains(GeoBoundingBox box)
        {
            if (object.ReferenceEquals(box, null))
            {
                throw new ArgumentNullException("box");
            }

            // Only the two stored corners are tested.
            return this.Contains(box.TopLeft) && this.Contains(box.BottomRight);
        }

        /// <summary>
        /// Checks if <paramref name="other"/> intersects with this <see cref="GeoBoundingBox"/> instance.
        /// </summary>
        /// <param name="other"> The geobox to check. </param>
        /// <returns> <value>true</value> if <paramref name="other"/> intersects this <see cref="GeoBoundingBox"/> instance; otherwise <value>false</value>. </returns>
        public bool Intersects(GeoBoundingBox other)
        {
            if (object.ReferenceEquals(null, other))
            {
                throw new ArgumentNullException("other");
            }

            GeoCoordinate nbCenter, otherCenter;
            double nbHeight, otherHeight;
            double nbWidth, otherWidth;
            ComputeBox(this.TopLeft, this.BottomRight, out nbCenter, out nbHeight, out nbWidth);
            ComputeBox(other.TopLeft, other.BottomRight, out otherCenter, out otherHeight, out otherWidth);

            double height, width;
            ComputeBoxDimensions(nbCenter, otherCenter, out height, out width);
            width = Math.Min(width, 360 - width);

            // The boxes overlap when the distance between centers on each axis is no more than the
            // sum of half sizes; touching edges count as intersecting.
            double hsum = (nbHeight + otherHeight) * 0.5;
            double wsum = (nbWidth + otherWidth) * 0.5;
            return width <= wsum && height <= hsum;
        }

        /// <summary>Serves as a hash function for a particular type. </summary>
        /// <returns>A hash code for the current GeoBoundingBox.</returns>
        public override int GetHashCode()
        {
            return this.TopLeft.GetHashCode() ^ this.BottomRight.GetHashCode();
        }

        /// <summary>Determines whether the specified Object is equal to the current Object.</summary>
        /// <returns>true if the specified Object is equal to the current Object; otherwise, false.</returns>
        /// <param name="obj">The object to compare with the current object. </param> 
        /// <filterpriority>2</filterpriority>
        public override bool Equals(object obj)
        {
            return this.Equals(obj as GeoBoundingBox);
        }

        /// <summary>Determines whether the specified object is equal to the current object.</summary>
        /// <returns>true if the specified object is equal to the current object; otherwise, false.</returns>
        /// <param name="other">The GeoBoundingBox to compare with the current GeoBoundingBox.</param>  
        public bool Equals(GeoBoundingBox other)
        {
            return this.Equals(other, Epsilon);
        }

        /// <param name="other">The GeoBoundingBox to compare with the current GeoBoundingBox.</param>
        /// <param name="epsilon">Epsilon.</param>  
        /// <returns>true if the specified object is equal to the current object; otherwise, false.</returns>
        public bool Equals(GeoBoundingBox other, double epsilon)
        {
            if (object.ReferenceEquals(null, other))
            {
                return false;
            }

            // A negative tolerance acts as its magnitude. Longitudes are compared as plain
            // numbers, so 180 and -180 differ by 360.
            epsilon = Math.Abs(epsilon);

            double deltaLat = Math.Abs(this.topLeft.Latitude - other.topLeft.Latitude);
            double deltaLong = Math.Abs(this.topLeft.Longitude - other.topLeft.Longitude);
            double deltaLat2 = Math.Abs(this.bottomRight.Latitude - other.bottomRight.Latitude);
            double deltaLong2 = Math.Abs(this.bottomRight.Longitude - other.bottomRight.Longitude);

            return deltaLat <= epsilon && deltaLong <= epsilon && deltaLat2 <= epsilon && deltaLong2 <= epsilon;
        }

        private static void ComputeBox(GeoCoordinate topLeft, GeoCoordinate bottomRight, out GeoCoordinate outCenter, out double height, out double width)
        {
            double nbCenterLong;
            // In the crossing case the center lies half a width east of the top-left longitude and
            // is wrapped past 180. Example: longitudes 170 and -160 give width 30 and center 185,
            // which becomes -175.
            if (ComputeBoxDimensions(topLeft, bottomRight, out height, out width))
            {
                nbCenterLong = (topLeft.Longitude + (width * 0.5));

                if (nbCenterLong > 180)
                {
                    nbCenterLong = (-180) + (nbCenterLong - 180);
                }
            }
            else
            {
                // Without a crossing the center longitude is the plain mean.
                nbCenterLong = (topLeft.Longitude + bottomRight.Longitude) * 0.5;
            }
            double nbCenterLat = (topLeft.Latitude + bottomRight.Latitude) * 0.5;
            outCenter = new GeoCoordinate(nbCenterLat, nbCenterLong);
        }

        private static bool ComputeBoxDimensions(GeoCoordinate p0, GeoCoordinate p1, out double height, out double width)
        {
            height = Math.Abs(p0.Latitude - p1.Latitude);

            // contemplate special cases
            if (p0.Longitude > 0 && p1.Longitude < 0 && (p0.Longitude - p1.Longitude) > 180)
            {
                width = (180 - p0.Longitude) + 180 + p1.Longitude;
                return true;
            }

            width = Math.Abs(p0.Longitude - p1.Longitude);
            return false;
        }
    }
}
