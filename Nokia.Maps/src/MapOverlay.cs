using System.Device.Location;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Nokia.Maps
{
    /// <summary>
    /// An element shown at a geographic position on a MapLayer. Its Content sits on the layer's
    /// canvas at the coordinate's map point; PositionOrigin shifts it in screen pixels, because the
    /// map's reverse scale undoes the layer's zoom for the element itself.
    /// </summary>
    public class MapOverlay
    {
        private UIElement content;
        private Point positionOrigin;
        private GeoCoordinate coordinate;
        private Map map;
        private MapLayer layer;
        private Visibility visibility;
        /// <summary>
        /// The element is fully opaque until Opacity is set; visibility starts at Visible, the
        /// enum's zero value.
        /// </summary>
        private double opacity = 1;

        protected MapOverlay()
        {
        }

        public UIElement Content
        {
            get
            {
                return content;
            }

            // The old content leaves the layer's canvas before the field is replaced, since
            // afterwards there is no reference to it.
            protected set
            {
                if (content != value)
                {
                    if (layer != null && content != null)
                    {
                        layer.Content.Children.Remove(content);
                    }

                    content = value;
                    if (layer != null && content != null)
                    {
                        layer.Content.Children.Add(content);
                    }

                    Arrange();
                }
            }
        }

        public virtual Point PositionOrigin
        {
            get
            {
                return positionOrigin;
            }

            set
            {
                positionOrigin = value;
                Arrange();
            }
        }

        public GeoCoordinate Coordinate
        {
            get
            {
                return coordinate;
            }

            set
            {
                coordinate = value;
                Arrange();
            }
        }

        public Visibility Visibility
        {
            get
            {
                return visibility;
            }

            set
            {
                visibility = value;
                Arrange();
            }
        }

        public double Opacity
        {
            get
            {
                return opacity;
            }

            set
            {
                opacity = value;
                Arrange();
            }
        }

        internal Map Map
        {
            get
            {
                return map;
            }

            set
            {
                map = value;
                Arrange();
            }
        }

        internal MapLayer Layer
        {
            get
            {
                return layer;
            }

            set
            {
                if (layer != value)
                {
                    if (layer != null && content != null)
                    {
                        layer.Content.Children.Remove(content);
                    }

                    // When the overlay moves to another layer, its content moves with it. An
                    // overlay without content moves only the reference.
                    layer = value;
                    if (layer != null && content != null)
                    {
                        layer.Content.Children.Add(content);
                    }
                }
            }
        }

        /// <summary>
        /// Places Content at the coordinate's point of the layer's unit canvas, offset by
        /// PositionOrigin after the map's reverse scale.
        /// </summary>
        private void Arrange()
        {
            if (content == null)
            {
                return;
            }

            // Visibility and opacity are applied even without a known coordinate.
            content.Visibility = visibility;
            content.Opacity = opacity;
            // A null or unknown coordinate leaves the canvas position it had before.
            if (coordinate != null && !coordinate.IsUnknown)
            {
                Point point = MapMath.GeoToPixel(coordinate);
                Canvas.SetLeft(content, point.X);
                Canvas.SetTop(content, point.Y);
            }

            // A new group replaces the previous one on every call, so transforms never pile up.
            var transform = new TransformGroup();
            // The translation comes before the reverse scale, so the offset is shrunk along with
            // the element. For example, with an origin of (-10,-30), a layer zoom of 8 and a
            // reverse scale of 1/8, the offset is -1.25 and -3.75 layer units, which is -10 and
            // -30 screen pixels.
            transform.Children.Add(new TranslateTransform { X = positionOrigin.X, Y = positionOrigin.Y });
            if (map != null)
            {
                // Without a map there is no reverse scale, and the offset is scaled by the layer's
                // zoom.
                transform.Children.Add(map.ReverseScale);
            }

            content.RenderTransform = transform;
        }
    }
}
