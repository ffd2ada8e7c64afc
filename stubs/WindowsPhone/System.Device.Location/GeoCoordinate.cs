// Stands in for the phone runtime (Windows Phone 7.1): System.Device.Location.GeoCoordinate.
namespace System.Device.Location
{
    public partial class GeoCoordinate : IEquatable<GeoCoordinate>
    {
        public static readonly GeoCoordinate Unknown = new GeoCoordinate();

        private double latitude = double.NaN;
        private double longitude = double.NaN;

        public GeoCoordinate() { }

        public GeoCoordinate(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public GeoCoordinate(double latitude, double longitude, double altitude) : this(latitude, longitude)
        {
            Altitude = altitude;
        }

        public double Latitude
        {
            get { return latitude; }
            set
            {
                if (value > 90.0 || value < -90.0) throw new ArgumentOutOfRangeException("Latitude");
                latitude = value;
            }
        }

        public double Longitude
        {
            get { return longitude; }
            set
            {
                if (value > 180.0 || value < -180.0) throw new ArgumentOutOfRangeException("Longitude");
                longitude = value;
            }
        }

        public double Altitude { get; set; } = double.NaN;
        /// <summary>
        /// These have no range checks here; the real class throws ArgumentOutOfRangeException for
        /// negative accuracy or speed, or a course outside 0 to 360.
        /// </summary>
        public double HorizontalAccuracy { get; set; } = double.NaN;
        public double VerticalAccuracy { get; set; } = double.NaN;
        public double Speed { get; set; } = double.NaN;
        public double Course { get; set; } = double.NaN;

        public bool IsUnknown { get { return Equals(Unknown); } }

        /// <summary>Great-circle distance in metres (haversine, earth radius 6376500 m).</summary>
        public double GetDistanceTo(GeoCoordinate other)
        {
            if (other == null) throw new ArgumentNullException("other");
            if (double.IsNaN(Latitude) || double.IsNaN(Longitude) || double.IsNaN(other.Latitude) || double.IsNaN(other.Longitude))
                throw new ArgumentException("Latitude or longitude is not a number.");
            double lat1 = Latitude * (Math.PI / 180.0), lon1 = Longitude * (Math.PI / 180.0);
            double lat2 = other.Latitude * (Math.PI / 180.0), lon2 = other.Longitude * (Math.PI / 180.0);
            double a = Math.Pow(Math.Sin((lat2 - lat1) / 2.0), 2) + Math.Cos(lat1) * Math.Cos(lat2) * Math.Pow(Math.Sin((lon2 - lon1) / 2.0), 2);
            return 6376500.0 * (2.0 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1.0 - a)));
        }

        public bool Equals(GeoCoordinate other)
        {
            if (ReferenceEquals(other, null)) return false;
            return Latitude.Equals(other.Latitude) && Longitude.Equals(other.Longitude);
        }

        public override bool Equals(object obj) { return Equals(obj as GeoCoordinate); }

        public override int GetHashCode() { return Latitude.GetHashCode() ^ Longitude.GetHashCode(); }

        public static bool operator ==(GeoCoordinate left, GeoCoordinate right)
        {
            if (ReferenceEquals(left, null)) return ReferenceEquals(right, null);
            return left.Equals(right);
        }

        public static bool operator !=(GeoCoordinate left, GeoCoordinate right) { return !(left == right); }

        public override string ToString()
        {
            if (this == Unknown) return "Unknown";
            return Latitude.ToString("G", Globalization.CultureInfo.InvariantCulture) + ", " + Longitude.ToString("G", Globalization.CultureInfo.InvariantCulture);
        }
    }
}
