using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Device.Location;
using System.Windows;
using System.Windows.Media;
using Nokia.Maps.MapCanvas;

namespace Nokia.Maps
{
    /// <summary>
    /// The base class for all shapes
    /// </summary>
    public abstract class MapShape : MapObject
    {
        // We store points in screen space to be able to reduce the number of points and the overhead
        // that comes from forcing the view model to recalculate all points at every
        // transformation change.
        private PointCollection points;

        #region Shape Parameters
        /// <summary>
        /// autoWidth backs AutoThickness. observeZoomEvent records whether MapZoomLevelChanged is
        /// subscribed on the current map, so the handler is added only once.
        /// </summary>
        private bool autoWidth;
        private bool observeZoomEvent;
        private ShapeProperties shapeProperties;
        #endregion            

        #region Abstract Method

        /// <summary>
        /// Update the <see cref="MapShape"/> UI controls.
        /// </summary>
        protected abstract void Update();
        #endregion

        #region MapObject Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="MapShape"/> class.
        /// </summary>
        public MapShape()
        {
            // Created before any point is added, so Path and the style properties can be read
            // straight after construction.
            this.shapeProperties = new ShapeProperties();
        }
        #endregion        

        #region Path Related Method
        /// <summary>
        /// Gets a list of <see cref="GeoCoordinate"/>s that specify the path to draw.
        /// </summary>
        public ObservableCollection<GeoCoordinate> Path
        {
            get
            {
                return this.shapeProperties.Path;
            }
        }

        #endregion      

        #region Shape Parameter

        /// <summary>
        /// Gets or sets the colors used by <seealso cref="MapShape"/> stroke.
        /// This is a <see cref="Color"/>.
        /// </summary>
        public Color StrokeColor
        {
            get
            {
                return this.shapeProperties.StrokeColor;
            }

            // Each style setter redraws only when the value actually changes.
            set
            {
                if (value != this.shapeProperties.StrokeColor)
                {
                    this.shapeProperties.StrokeColor = value;
                    this.Update();
                }
            }
        }

        /// <summary>
        /// Gets or sets the width of the stroke in geographic units (meters). Default is 1.0
        /// The thickness of a vertical geographic "meter" will fade when zooming in or
        /// out of the map. Effectively the map pixels will increase/decrease with the zoom factor.
        /// </summary>
        public double StrokeThickness
        {
            get
            {
                return this.shapeProperties.StrokeThickness;
            }
            // The value is multiplied by ThicknessFactor when drawn, so it is not in screen
            // pixels.
            set
            {
                if (value != this.shapeProperties.StrokeThickness)
                {
                    this.shapeProperties.StrokeThickness = value;
                    this.Update();
                }
            }
        }

        /// <summary>
        /// Gets or sets the <paramref name="StrokeStyle"/> of the connecting ends of the <see cref="MapShape"/>
        /// </summary>
        public PenLineCap CapStyle
        {
            get
            {
                return this.shapeProperties.LineCap;
            }
            set
            {
                if (this.shapeProperties.LineCap != value)
                {
                    this.shapeProperties.LineCap = value;
                    this.Update();
                }
            }
        }

        /// <summary>
        /// Gets or sets the joint style for the path of the <see cref="MapShape"/>
        /// </summary>
        public PenLineJoin JoinStyle
        {
            get
            {
                return this.shapeProperties.LineJoin;
            }
            set
            {
                if (this.shapeProperties.LineJoin != value)
                {
                    this.shapeProperties.LineJoin = value;
                    this.Update();
                }
            }
        }

        /// <summary>
        /// Gets or sets if the path of the <see cref="MapShape"/> is going to be dashed.
        /// </summary>
        public bool Dashed
        {
            get
            {
                return this.shapeProperties.Dashed;
            }
            set
            {
                if (value != this.shapeProperties.Dashed)
                {
                    this.shapeProperties.Dashed = value;
                    this.Update();
                }
            }
        }

        /// <summary>
        /// Gets or sets the thickness of the dash.
        /// </summary>
        public double DashPrimaryLength
        {
            set
            {
                // Only negative values throw; zero is accepted.
                if (value < 0.0)
                {
                    throw new ArgumentOutOfRangeException("DashPrimaryLength", "DashPrimaryLength must be greater than 0.");
                }

                if (value != this.shapeProperties.DashPrimaryLength)
                {
                    this.shapeProperties.DashPrimaryLength = value;
                    // Dash lengths affect the drawing only while Dashed is set, so no redraw is
                    // needed otherwise.
                    if (this.Dashed)
                    {
                        this.Update();
                    }
                }
            }

            get
            {
                return this.shapeProperties.DashPrimaryLength;
            }
        }

        /// <summary>
        /// Gets or sets the secondary dash length.
        /// </summary>
        public double DashSecondaryLength
        {
            set
            {
                if (value < 0.0)
                {
                    throw new ArgumentOutOfRangeException("DashSecondaryLength", "DashSecondaryLength must be greater than 0.");
                }

                if (value != this.shapeProperties.DashSecondaryLength)
                {
                    this.shapeProperties.DashSecondaryLength = value;
                    if (this.Dashed)
                    {
                        this.Update();
                    }
                }
            }

            get
            {
                return this.shapeProperties.DashSecondaryLength;
            }
        }
        #endregion        

        #region Auto Thickness Related Method
        /// <summary>
        /// Gets or sets a value indicating whether the map object should automatically determine
        /// the stroke thickness based on the current zoom level. When set to true the thickness
        /// will always be 1 map pixel. As the map zooms in or out the geo length the "virtual" pixel
        /// will decrease or increase.
        /// The default value is false.
        /// </summary>
        public bool AutoThickness
        {
            get
            {
                return this.autoWidth;
            }

            set
            {
                // Turning this on with a map present sets StrokeThickness to one hundredth of
                // MapWidth and subscribes to zoom changes. With no map, the Map setter does this
                // later. Turning it off unsubscribes but keeps the last StrokeThickness.
                if (this.autoWidth != value)
                {
                    this.autoWidth = value;

                    // If the map is already set then we're good
                    if (this.Map != null && this.autoWidth)
                    {
                        // For example, a MapWidth of 256 gives 2.56.
                        this.StrokeThickness = this.Map.MapWidth / 100.0;
                        this.Map.ZoomLevelChanged += this.MapZoomLevelChanged;

                        this.observeZoomEvent = true;
                    }
                    else
                    {
                        // The map is not set we need to observe Map.ZoomLevelChanged in Map setter
                        if (this.Map != null && !this.autoWidth)
                        {
                            this.Map.ZoomLevelChanged -= this.MapZoomLevelChanged;
                            this.observeZoomEvent = false;
                        }
                    }
                }
            }
        }
        #endregion        
        #region Internal Method
        internal override Map Map
        {
            get
            {
                return base.Map;
            }

            set
            {
                if (this.observeZoomEvent && base.Map != null)
                {
                    base.Map.ZoomLevelChanged -= this.MapZoomLevelChanged;
                    this.observeZoomEvent = false;
                }

                // The base is assigned first so that this.Map below reads the new map.
                base.Map = value;
                if (this.AutoThickness)
                {
                    if (value != null)
                    {
                        this.StrokeThickness = this.Map.MapWidth / 100.0;
                    }

                    // Redraws even when the map is being cleared to null.
                    this.Update();

                    if (value != null && !this.observeZoomEvent)
                    {
                        this.Map.ZoomLevelChanged += this.MapZoomLevelChanged;
                        this.observeZoomEvent = true;
                    }
                }
            }
        }

        internal ShapeProperties Properties
        {
            get
            {
                return this.shapeProperties;
            }
        }
        #endregion      

        #region Protecting Method
        protected double ThicknessFactor
        {
            get
            {
                // The factor is 1 / (2^ZoomLevel × MapWidth). Combined with the auto thickness of
                // MapWidth / 100, the drawn width is 1 / (100 × 2^ZoomLevel): 0.01 at zoom 0 and
                // 0.00125 at zoom 3. Without a map the factor is 1, so the thickness is drawn as
                // set.
                return this.Map != null ? 1 / (Math.Pow(2, this.Map.ZoomLevel) * this.Map.MapWidth) : 1;
            }
        }

        /// <summary>
        /// Null until AddPoints runs; afterwards index i matches Path[i].
        /// </summary>
        protected PointCollection Points
        {
            get
            {
                return this.points;
            }
        }

        protected void ThrowIfInvalidCoordinate(GeoCoordinate coord)
        {
            if (coord == null)
            {
                throw new ArgumentNullException(string.Format("GeoCoordinate cannot be null"));
            }

            if (coord.IsUnknown)
            {
                throw new ArgumentException(string.Format("GeoCoordinate cannot be unknown"));
            }
        }

        /// <summary>
        /// Starts a new point list and appends each coordinate to Path in order, validating it
        /// first. An invalid coordinate throws midway and leaves the earlier ones in Path. An empty
        /// sequence gives an empty shape that is still drawn.
        /// </summary>
        protected void AddPoints(IEnumerable<GeoCoordinate> coordinates)
        {
            if (coordinates == null)
            {
                throw new ArgumentNullException("coordinates", "Coordinates must be set to a valid value.");
            }

            this.points = new PointCollection();

            foreach (GeoCoordinate coord in coordinates)
            {
                this.ThrowIfInvalidCoordinate(coord);

                // Path and points grow together, so their indexes stay aligned; the handler below
                // depends on this.
                this.shapeProperties.Path.Add(coord);
                this.points.Add(MapMath.GeoToPixel(coord));
            }

            // Mirrors later edits of Path into points. Replace, Remove, Add, Move and Reset are handled.
            this.shapeProperties.Path.CollectionChanged += delegate(object sender, NotifyCollectionChangedEventArgs e)
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Replace:
                        if (e.NewItems != null)
                        {
                            var index = e.NewStartingIndex;
                            foreach (GeoCoordinate coord in e.NewItems)
                            {
                                this.ThrowIfInvalidCoordinate(coord);

                                Point point = MapMath.GeoToPixel(coord);
                                this.points[index++] = point;
                            }
                        }
                        break;
                    case NotifyCollectionChangedAction.Remove:
                        if (e.OldItems != null)
                        {
                            foreach (object coord in e.OldItems)
                            {
                                // Removes at the same index once per removed item, because the
                                // following items shift down after each removal.
                                this.points.RemoveAt(e.OldStartingIndex);
                            }
                        }
                        break;
                    case NotifyCollectionChangedAction.Add:
                        if (e.NewItems != null)
                        {
                            int index = e.NewStartingIndex;
                            foreach (GeoCoordinate coord in e.NewItems)
                            {
                                this.ThrowIfInvalidCoordinate(coord);

                                Point point = MapMath.GeoToPixel(coord);
                                this.points.Insert(index, point);
                            }
                        }
                        break;
                    case NotifyCollectionChangedAction.Move:
                        {
                            Point moved = this.points[e.OldStartingIndex];
                            this.points.RemoveAt(e.OldStartingIndex);
                            this.points.Insert(e.NewStartingIndex, moved);
                        }
                        break;
                    case NotifyCollectionChangedAction.Reset:
                        this.points.Clear();
                        foreach (GeoCoordinate coord in this.shapeProperties.Path)
                        {
                            this.points.Add(MapMath.GeoToPixel(coord));
                        }
                        break;
                }
            };

            this.Update();
        }
        #endregion      
        #region Private Method
        /// <summary>
        /// Only redraws: StrokeThickness stays as it is, and ThicknessFactor picks up the new zoom.
        /// </summary>
        private void MapZoomLevelChanged(object sender, EventArgs<double> e)
        {
            this.Update();
        }
        #endregion      
    }
}
