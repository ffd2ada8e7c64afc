using System.Collections.Generic;
using System.Device.Location;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Nokia.Maps
{
    /// <summary>
    /// A line through the points of Path. Its elements are in Contents, which the map puts on its
    /// objects canvas one by one; the line is a single Polyline restyled in place by Update.
    /// </summary>
    public class MapPolyline : MapShape
    {
        private readonly Polyline polyline = new Polyline();
        private readonly List<UIElement> contents;

        public MapPolyline() : this(new GeoCoordinate[] { })
        {
        }

        public MapPolyline(IEnumerable<GeoCoordinate> coordinates)
        {
            contents = new List<UIElement> { polyline };
            AddPoints(coordinates);
        }

        public IList<UIElement> Contents
        {
            get
            {
                return contents;
            }
        }

        public override UIElement Content
        {
            get
            {
                return polyline;
            }
        }

        protected override void Update()
        {
            polyline.Points = Points;
            polyline.Stroke = new SolidColorBrush(StrokeColor);
            polyline.StrokeThickness = StrokeThickness * ThicknessFactor;
            polyline.StrokeStartLineCap = polyline.StrokeEndLineCap = polyline.StrokeDashCap = CapStyle;
            polyline.StrokeLineJoin = JoinStyle;
            var dashArray = polyline.StrokeDashArray;
            dashArray.Clear();
            if (Dashed)
            {
                dashArray.Add(DashPrimaryLength);
                dashArray.Add(DashSecondaryLength);
            }
        }
    }
}
