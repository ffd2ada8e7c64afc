using System.Device.Location;
using System.Windows;
using System.Windows.Controls;

namespace Nokia.Maps
{
    /// <summary>
    /// Converts between geographic coordinates and the logical (normalized) coordinates of the
    /// map's MultiScaleImage, whose whole image is the unit square of the Mercator projection.
    /// </summary>
    internal static class MultiScaleImageExtensions
    {
        public static Point GeoToNormalized(this MultiScaleImage image, GeoCoordinate coordinate)
        {
            return MapMath.GeoToNormalized(coordinate);
        }

        public static GeoCoordinate NormalizedToGeo(this MultiScaleImage image, Point point)
        {
            return MapMath.NormalizedToGeo(point);
        }
    }
}
