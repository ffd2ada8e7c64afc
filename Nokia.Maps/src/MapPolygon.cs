using System.Collections.Generic;
using System.Device.Location;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Nokia.Maps.MapCanvas;

namespace Nokia.Maps
{
    /// <summary>
    /// A filled polygon
    /// </summary>
    public class MapPolygon : MapShape
    { 
        /// <summary>
        /// One Polygon element serves the shape for its whole life; Update restyles it in place.
        /// </summary>
        private readonly Polygon polygon = new Polygon();

        private Color fillColor = NokiaBlueSemiTransparent;

        /// <summary>
        /// Initializes a new instance of the <see cref="MapPolygon"/> class.
        /// </summary>
        public MapPolygon() : this(new GeoCoordinate[] { })
        {            
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MapPolygon"/> class.
        /// </summary>
        /// <param name="coordinates">A list of coordinates representing the path of the polygon</param>
        public MapPolygon(IEnumerable<GeoCoordinate> coordinates)
        {
            // Field initializers have already run, so the Update called from AddPoints can use
            // polygon and fillColor. No map is set yet, so ThicknessFactor is 1 at that point.
            AddPoints(coordinates);
        }

        /// <summary>
        /// Gets or sets the color used to fill the <see cref="MapPolygon"/>.
        /// </summary>
        public Color Fill
        {
            get
            {
                return this.fillColor;
            }

            set
            {
                if (value != this.fillColor)
                {
                    this.fillColor = value;
                    this.Update();
                }
            }
        }

        /// <summary>
        /// Provides the UI of the <see cref="Polygon"/>
        /// </summary>
        public override UIElement Content
        {
            get
            {
                return this.polygon;
            }
        }

        /// <summary>
        /// Update the <see cref="MapPolygon"/> UI presentation
        /// </summary>
        protected override void Update()
        {
            // The element gets the shape's own point list, not a copy.
            this.polygon.Points = this.Points;
            this.polygon.Fill = new SolidColorBrush(this.Fill);
            this.polygon.Stroke = new SolidColorBrush(this.StrokeColor);
            this.polygon.StrokeThickness = this.StrokeThickness * this.ThicknessFactor;
            this.polygon.StrokeStartLineCap = this.polygon.StrokeEndLineCap = this.polygon.StrokeDashCap = this.CapStyle;
            this.polygon.StrokeLineJoin = this.JoinStyle;
            var dashArray = this.polygon.StrokeDashArray;
            // Cleared on every call so repeated updates don't pile up entries, and turning Dashed
            // off gives a solid line.
            dashArray.Clear();
            if (this.Dashed)
            {
                // With AutoThickness the dash is 10 times and the gap 5 times the drawn stroke
                // width, so the pattern scales with zoom; a drawn width of 0.01 gives 0.1 and
                // 0.05. Otherwise the fixed lengths apply.
                dashArray.Add(this.AutoThickness ? 10 : this.DashPrimaryLength);
                dashArray.Add(this.AutoThickness ? 5 : this.DashSecondaryLength);
            }
        }
    }
}
