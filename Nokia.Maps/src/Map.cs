/*
 * Displays a tiled map in a MultiScaleImage, with a unit-sized Canvas of map objects and a set of
 * layers drawn over it, and keeps all three aligned by sharing the viewport origin and a
 * scale-then-translate transform. Setup is lazy: the first size change or Loaded event calls
 * InitOnce, which builds the on-map UI and starts an asynchronous tiler-service query. Until that
 * query succeeds, most setters store themselves in delayedActions, and
 * OnMapTilerServiceInitialized replays them through the dispatcher. Zoom is held as a continuous
 * Scale, where ZoomLevel is its rounded base-2 logarithm. Pinch gestures move Scale freely, and
 * completing a manipulation snaps it back to a power of two. Most events are raised later through
 * Dispatcher.BeginInvoke.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Device.Location;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Nokia.Maps.Services;
using Nokia.Maps.Resources;

namespace Nokia.Maps
{
    /// <summary>
    /// Hosts a map control.
    /// </summary>
    public partial class Map : UserControl, IDisposable
    {
        /// <summary>
        /// Holds one TileSource per supported mode, filled by InitiateProviders. It is cleared when
        /// the server configuration changes so the next service reply can rebuild it.
        /// </summary>
        private readonly List<TileSource> providers;
        /// <summary>
        /// The fully transparent brush is still non-null, which makes empty parts of the canvas
        /// hit-testable, so taps and manipulations anywhere on the control reach its handlers.
        /// </summary>
        private readonly Canvas layoutRoot;
        /// <summary>
        /// Draws the tiles. InitOnce inserts it at index 0 of layoutRoot, which places it beneath
        /// the objects, the layers and the UI grids.
        /// </summary>
        private readonly MultiScaleImage map;
        /// <summary>
        /// Map objects live in a 1×1 coordinate space; layerTransform scales that unit square up to
        /// the tile image's pixel size.
        /// </summary>
        private readonly Canvas objectsCanvas;
        /// <summary>
        /// Offsets the oversized map element so it is centred in the control.
        /// AdjustPointWithinBounds also reads this offset as the overhang margin.
        /// </summary>
        private readonly TranslateTransform translateTransform;
        /// <summary>
        /// Scale factor equal to map.ActualWidth * Scale. It turns unit canvas coordinates into
        /// screen pixels.
        /// </summary>
        private readonly ScaleTransform scaleTransform;
        /// <summary>
        /// Shared between objectsCanvas and every layer's content, so a single update moves all of
        /// them together.
        /// </summary>
        private readonly TransformGroup layerTransform;
        /// <summary>
        /// Holds the reciprocal of scaleTransform. It is kept in step by UpdateTransforms and
        /// ViewPortChangedEventHandler.
        /// </summary>
        private readonly ScaleTransform reverseScaleTransform;
        private string modeName;
        /// <summary>
        /// Counts failed tiler queries. After five retries, a failure is reported instead of
        /// requested again.
        /// </summary>
        private int retryCount;
        private MapTilerService mapTilerService;
        private bool doubleTapEnabled;
        /// <summary>
        /// Remembers whether the last manipulation delta was consumed, so the completed event
        /// reports the same Handled value.
        /// </summary>
        private bool gestureStartEventHandled;
        /// <summary>
        /// Gates every public setter: anything other than Initialized sends the call to
        /// delayedActions.
        /// </summary>
        private MapInitState mapInitialized;
        /// <summary>
        /// Setter calls made before initialization, kept in call order and dispatched once the
        /// service is ready.
        /// </summary>
        private List<Action> delayedActions;
        private ITileOverlay tileOverlay;
        /// <summary>
        /// Started only while a tile overlay is set. It ticks every two seconds.
        /// </summary>
        private DispatcherTimer tileRedrawTimer;
        /// <summary>
        /// The latest Center request that arrived during a zoom. ViewPortChangedEventHandler
        /// dispatches it once the viewport settles.
        /// </summary>
        private Action delayedSetCenter;
        /// <summary>
        /// Set when a zoom animation starts and cleared by the next ViewportChanged. While it is
        /// set, JumpToLocation defers.
        /// </summary>
        private bool isZooming;
        /// <summary>
        /// True between ManipulationStarted and ManipulationCompleted. NotifyCenterChanged reads it
        /// to suppress intermediate events.
        /// </summary>
        private bool manipulationInProgress;

        /// <summary>
        /// Initializes a new instance of the Map class.
        /// </summary>
        public Map()
        {
            providers = new List<TileSource>();
            layoutRoot = new Canvas { Background = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0)) };
            objectsCanvas = new Canvas { Width = 1.0, Height = 1.0 };
            translateTransform = new TranslateTransform();
            scaleTransform = new ScaleTransform();
            layerTransform = new TransformGroup();
            reverseScaleTransform = new ScaleTransform();
            // Must start true, because Initialize attaches DoubleTapEventHandler unconditionally.
            // The property setter relies on the two staying in step.
            doubleTapEnabled = true;
            delayedActions = new List<Action>();
            tileRedrawTimer = new DispatcherTimer();
            scaleRulerPosition = ScreenPosition.BottomRight;
            rulerKvp = new List<KeyValuePair<int, string>>();
            minimapPosition = ScreenPosition.BottomLeft;
            zoomButtonsPosition = ScreenPosition.BottomCenter;

            Layers = new ObservableCollection<MapLayer>();
            MapObjects = new ObservableCollection<MapObject>();
            // A Scale of 1 corresponds to zoom level 0.
            Scale = 1.0;
            map = new MultiScaleImage
            {
                UseSprings = false,
                UseLayoutRounding = false
            };
            // Only wires handlers and adds the objects canvas. The tile image and the service
            // query wait for InitOnce.
            Initialize();
        }

        /// <summary>
        /// Notifies Listeners that the Map has been successfully initialized.
        /// </summary>
        public event EventHandler MapInitialized;

        /// <summary>
        /// Notifies Listeners that the Mode has changed.
        /// </summary>
        public event EventHandler<EventArgs<string>> ModeChanged;

        /// <summary>
        /// Notifies Listeners that the Zoom Level has changed.
        /// </summary>
        public event EventHandler<EventArgs<double>> ZoomLevelChanged;

        /// <summary>
        /// Notifies Listeners that the Center has changed.
        /// </summary>
        public event EventHandler<EventArgs<GeoCoordinate>> CenterChanged;

        /// <summary>
        /// Notifies Listeners that the connection to the maps service could not be established.
        /// </summary>
        public event EventHandler MapConnectionFailed;

        /// <summary>
        /// Notifies Listeners that the authentication to the maps service could not be completed.
        /// </summary>
        public event EventHandler MapAuthenticationFailed;

        /// <summary>
        /// Gets the IList holding the MapObjects.
        /// </summary>
        public IList<MapObject> MapObjects { get; private set; }

        /// <summary>
        /// Gets the IList holding the Layers.
        /// </summary>
        public IList<MapLayer> Layers { get; private set; }

        /// <summary>
        /// Gets or sets the GeoBoundingBox representing the visible part of the map.
        /// </summary>
        public GeoBoundingBox GeoBox
        {
            get
            {
                // Before the service is ready there is no meaningful viewport, so an all-zero box
                // is returned.
                if (mapInitialized != MapInitState.Initialized)
                {
                    return new GeoBoundingBox(0, 0, 0, 0);
                }

                // The visible screen rectangle is expressed in objectsCanvas coordinates, and its
                // corners are then converted by MapMath.PixelToGeo.
                Rect logicalBox = LogicalBox;
                Point topLeft = new Point(logicalBox.Left, logicalBox.Top);
                Point bottomRight = new Point(logicalBox.Right, logicalBox.Bottom);
                return new GeoBoundingBox(MapMath.PixelToGeo(topLeft), MapMath.PixelToGeo(bottomRight));
            }

            set
            {
                // Both corners are converted to normalized map space so their span can be compared
                // with the width of each zoom level.
                Point topLeft = map.GeoToNormalized(value.TopLeft);
                Point bottomRight = map.GeoToNormalized(value.BottomRight);
                // The larger of the two spans decides the zoom, so the whole box fits on both
                // axes.
                double visibleLevelWidth = Math.Max(Math.Abs(topLeft.X - bottomRight.X), Math.Abs(topLeft.Y - bottomRight.Y));
                // Rescales the span by map.Width / ActualWidth because the map element is larger
                // than the visible control.
                visibleLevelWidth = visibleLevelWidth * map.Width / ActualWidth;
                double levelWidth = 1.0;
                int zoomLevel = 0;
                // Halves the level width until it no longer exceeds the requested span, or until
                // MaxZoomLevel is reached. For example, with span 0.1 the loop stops at zoom 4
                // (width 0.0625).
                for (; levelWidth > visibleLevelWidth && zoomLevel < MaxZoomLevel; ++zoomLevel, levelWidth /= 2.0)
                {
                }

                // Steps back one level so the box fits. In the span-0.1 example this gives zoom 3,
                // whose width 0.125 covers 0.1.
                zoomLevel--;
                if (zoomLevel < 0)
                {
                    zoomLevel = 0;
                }

                // The zoom is applied before the centre. The Center setter's JumpToLocation then
                // finds isZooming set and stores itself in delayedSetCenter until the zoom
                // settles.
                ZoomLevel = zoomLevel;
                Center = value.Center;
            }
        }

        /// <summary>
        /// Gets or sets the current Zoom Level.
        /// </summary>
        public int ZoomLevel
        {
            get
            {
                // Convert.ToInt32 rounds to the nearest integer, so a pinch-zoomed Scale of 3
                // (log2 ≈ 1.58) reads as level 2.
                return Convert.ToInt32(Math.Log(Scale, 2));
            }

            set
            {
                if (mapInitialized != MapInitState.Initialized)
                {
                    // The closure captures value and re-runs this setter after initialization, at
                    // which point the range checks below apply.
                    Action action = () => { ZoomLevel = value; };
                    delayedActions.Add(action);
                    return;
                }

                // The request is first checked against the fixed 0–18 range and only then lowered
                // to the service's current limit. A value of 17 is therefore accepted and silently
                // capped when the limit is 16.
                if (value < 0 || value > 18)
                {
                    throw new ArgumentOutOfRangeException("ZoomLevel", "ZoomLevel must be within zero to 18.");
                }

                if (value > MaxZoomLevel)
                {
                    value = MaxZoomLevel;
                }

                // Converts the level difference into a multiplicative factor. Going from level 3
                // to 5 gives factor 4, applied around the screen centre.
                ZoomByFactor(Math.Pow(2, value - ZoomLevel));
            }
        }

        /// <summary>
        /// Gets the IList of supported Modes.
        /// </summary>
        public IList<string> SupportedModes
        {
            get
            {
                // Before the service reply arrives there is nothing to report, so an empty list is
                // returned.
                if (mapTilerService == null)
                {
                    return new List<string>();
                }

                return mapTilerService.SupportedModes.ToList();
            }
        }

        /// <summary>
        /// Gets or sets the current Mode.
        /// </summary>
        public string Mode
        {
            get
            {
                return modeName;
            }

            set
            {
                if (mapInitialized != MapInitState.Initialized)
                {
                    Action action = () => { Mode = value; };
                    delayedActions.Add(action);
                    return;
                }

                SetMapMode(value);
            }
        }

        /// <summary>
        /// Gets or sets the value indicating whether map should zoom when double tap is recognized.
        /// </summary>
        public bool DoubleTapEnabled
        {
            get
            {
                return doubleTapEnabled;
            }

            set
            {
                // The equality check keeps the handler from being attached twice or detached when
                // it was never attached.
                if (doubleTapEnabled != value)
                {
                    doubleTapEnabled = value;
                    if (doubleTapEnabled)
                    {
                        layoutRoot.DoubleTap += DoubleTapEventHandler;
                    }
                    else
                    {
                        layoutRoot.DoubleTap -= DoubleTapEventHandler;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the value indicating whether map should be panned when user drags.
        /// </summary>
        public bool PanEnabled { get; set; }

        /// <summary>
        /// Gets or sets the value indicating whether map should zoom when user pinches/stretches.
        /// </summary>
        public bool PinchStretchEnabled { get; set; }

        /// <summary>
        /// Gets or sets the Position of the Copyrights shown on the Map Control.
        /// </summary>
        public ScreenPosition CopyrightPosition
        {
            get
            {
                return copyrightPosition;
            }

            set
            {
                if (mapInitialized != MapInitState.Initialized)
                {
                    Action action = () => { CopyrightPosition = value; };
                    delayedActions.Add(action);
                    return;
                }

                // Only repositions when the value changes, because SetGridPosition also resizes
                // the grid.
                if (copyrightPosition != value)
                {
                    copyrightPosition = value;
                    SetGridPosition(copyrightGrid, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the value indicating whether ScaleBar should be visible or not.
        /// </summary>
        public bool ShowScaleBar
        {
            get
            {
                return showScale;
            }

            set
            {
                if (mapInitialized != MapInitState.Initialized)
                {
                    Action action = () => { ShowScaleBar = value; };
                    delayedActions.Add(action);
                    return;
                }

                showScale = value;
                if (value)
                {
                    // Refreshes the label first, because UpdateScale does nothing while showScale
                    // is false.
                    UpdateScale();
                }

                scaleRulerGrid.Visibility = (value) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Gets or sets the Position of the Scale Bar shown on the Map Control.
        /// </summary>
        public ScreenPosition ScaleBarPosition
        {
            get
            {
                return scaleRulerPosition;
            }

            set
            {
                if (mapInitialized != MapInitState.Initialized)
                {
                    Action action = () => { ScaleBarPosition = value; };
                    delayedActions.Add(action);
                    return;
                }

                if (scaleRulerPosition != value)
                {
                    scaleRulerPosition = value;
                    SetGridPosition(scaleRulerGrid, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the value indicating whether Minimap should be visible or not.
        /// </summary>
        public bool ShowMinimap
        {
            get
            {
                return showMinimap;
            }

            set
            {
                if (mapInitialized != MapInitState.Initialized)
                {
                    Action action = () => { ShowMinimap = value; };
                    delayedActions.Add(action);
                    return;
                }

                showMinimap = value;

                if (value)
                {
                    // UpdateMinimap returns early while showMinimap is false, so it is called
                    // after the flag is set.
                    UpdateMinimap();
                }

                minimapGrid.Visibility = (value) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Gets or sets the Position of the Minimap shown on the Map Control.
        /// </summary>
        public ScreenPosition MinimapPosition
        {
            get
            {
                return minimapPosition;
            }

            set
            {
                if (mapInitialized != MapInitState.Initialized)
                {
                    Action action = () => { MinimapPosition = value; };
                    delayedActions.Add(action);
                    return;
                }

                if (minimapPosition != value)
                {
                    minimapPosition = value;
                    SetGridPosition(minimapGrid, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the value indicating whether Zoom Buttons should be visible or not.
        /// </summary>
        public bool ShowZoomButtons
        {
            get
            {
                return showZoomButtons;
            }

            set
            {
                if (mapInitialized != MapInitState.Initialized)
                {
                    Action action = () => { ShowZoomButtons = value; };
                    delayedActions.Add(action);
                    return;
                }

                showZoomButtons = value;
                zoomButtonsGrid.Visibility = (value) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Gets or sets the position of the ZoomButtons shown on Map Control.
        /// </summary>
        public ScreenPosition ZoomButtonsPosition
        {
            get
            {
                return zoomButtonsPosition;
            }

            set
            {
                if (mapInitialized != MapInitState.Initialized)
                {
                    Action action = () => { ZoomButtonsPosition = value; };
                    delayedActions.Add(action);
                    return;
                }

                if (zoomButtonsPosition != value)
                {
                    zoomButtonsPosition = value;
                    SetGridPosition(zoomButtonsGrid, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the Center of the Map.
        /// </summary>
        public GeoCoordinate Center
        {
            get
            {
                // The midpoint of the visible logical box, converted to a coordinate by the map
                // image.
                return map.NormalizedToGeo(GetNormalizedScreenCenter());
            }

            set
            {
                if (mapInitialized != MapInitState.Initialized)
                {
                    Action action = () => { Center = value; };
                    delayedActions.Add(action);
                    return;
                }

                // A queued value is checked only when it is replayed after initialization.
                if (value == null || value.IsUnknown)
                {
                    throw new ArgumentNullException("Center", "Center must not be null or unknown.");
                }

                // Deferred through the dispatcher, so the getter still returns the old centre
                // immediately after assignment.
                Dispatcher.BeginInvoke(() => { JumpToLocation(value); });
            }
        }

        /// <summary>
        /// Gets the url for sharing current position.
        /// </summary>
        public string ShareUrl
        {
            get
            {
                if (mapInitialized != MapInitState.Initialized)
                {
                    return string.Empty;
                }

                RequestURL sharingUrl = new RequestURL(Nokia.Maps.Services.Configuration.UseChinaServers ? Uris.SharingManagerBaseUrlChina : Uris.SharingManagerBaseUrl);
                // Invariant culture keeps the decimal separator a dot regardless of the device
                // locale, giving for example "60.17,24.94".
                sharingUrl.AppendQuery("c", Center.Latitude.ToString(CultureInfo.InvariantCulture) + "," + Center.Longitude.ToString(CultureInfo.InvariantCulture));
                sharingUrl.AppendQuery("z", ZoomLevel);
                return sharingUrl.ToString();
            }
        }

        /// <summary>
        /// Gets or sets an overlay to be displayed over the base map.
        /// </summary>
        public ITileOverlay TileOverlay
        {
            get
            {
                return tileOverlay;
            }

            set
            {
                if (tileOverlay != value)
                {
                    tileOverlay = value;

                    // Every existing provider gets the new overlay. Providers created later
                    // receive it through InitiateProviders.
                    foreach (TileSource provider in providers)
                    {
                        provider.TileOverlay = value;
                    }

                    // The redraw timer runs only while there is an overlay to show.
                    if (value != null)
                    {
                        tileRedrawTimer.Start();
                    }
                    else
                    {
                        tileRedrawTimer.Stop();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the value indicating whether to suppress CenterChanged events during manipulation and animated map movements.
        /// </summary>
        public bool IgnoreIntermediateCenterChange { get; set; }

        internal ScaleTransform ReverseScale
        {
            get
            {
                return reverseScaleTransform;
            }
        }

        internal Point ControlCenter
        {
            get
            {
                return new Point(ActualWidth * .5, ActualHeight * .5);
            }
        }

        internal double MapWidth
        {
            get
            {
                return map.ActualWidth;
            }
        }

        private int TileSize { get; set; }

        private double Scale { get; set; }

        private Rect LogicalBox
        {
            get
            {
                // Inverts the canvas's render transform to map the control's two corners back into
                // unit canvas space.
                var matrix = objectsCanvas.RenderTransform.Inverse;
                var topLeft = matrix.Transform(new Point());
                var bottomRight = matrix.Transform(new Point(ActualWidth, ActualHeight));
                // The canvas is transformed about RenderTransformOrigin, which is kept equal to
                // the viewport origin, so that origin is added back to both corners.
                var origin = objectsCanvas.RenderTransformOrigin;
                topLeft.X += origin.X;
                topLeft.Y += origin.Y;
                bottomRight.X += origin.X;
                bottomRight.Y += origin.Y;
                return new Rect(topLeft, bottomRight);
            }
        }

        private int MaxZoomLevel
        {
            get
            {
                // With no service, zooming is limited to level 0.
                if (mapTilerService == null)
                {
                    return 0;
                }

                // While any map object is present, the zoom is capped at 16 even if the service
                // allows more.
                if (MapObjects.Count != 0)
                {
                    return Math.Min(16, mapTilerService.MaxZoomLevel);
                }

                return mapTilerService.MaxZoomLevel;
            }
        }

        /// <summary>
        /// Disposes the object.
        /// </summary>
        public void Dispose()
        {
            // The configuration event is static, so it is detached here. Clearing MapObjects below
            // raises Reset, and the Reset handler empties objectsCanvas.
            Configuration.ConfigurationChanged -= Configuration_ConfigurationChanged;

            foreach (MapLayer layer in Layers)
            {
                layer.Children.Clear();
            }

            // Layers leave one by one: a Reset carries no old items, and each Remove takes the
            // layer's content out of layoutRoot and its Map reference away.
            while (Layers.Count > 0) Layers.RemoveAt(Layers.Count - 1);
            (MapObjects as ObservableCollection<MapObject>).Clear();
        }

        /// <summary>
        /// Returns the geographic coordinates for a screen position related to the <c>eventArg</c> param.
        /// </summary>
        /// <param name="eventArg">Mouse event for which the geographic coordinates will be returned.</param>
        /// <returns>Geographic position of the screen position related to the <c>eventArg</c> param.</returns>
        public GeoCoordinate GetGeoPosition(MouseEventArgs eventArg)
        {
            // Returns a default, unknown coordinate until the map is ready, before the null check
            // is reached.
            if (mapInitialized != MapInitState.Initialized)
            {
                return new GeoCoordinate();
            }

            if (eventArg == null)
            {
                throw new ArgumentNullException("eventArg", "eventArg must not be null.");
            }

            // The touch position is taken relative to objectsCanvas, the same unit space that
            // LogicalBox uses.
            Point position = eventArg.GetPosition(objectsCanvas);
            return MapMath.PixelToGeo(position);
        }

        /// <summary>
        /// Returns the geographic coordinates for the given position.
        /// </summary>
        /// <param name="p">Screen position which will be converted to geographic position.</param>
        /// <returns>Geographic position of the related screen position.</returns>
        public GeoCoordinate GetGeoPosition(Point p)
        {
            if (mapInitialized != MapInitState.Initialized)
            {
                return new GeoCoordinate();
            }

            // Maps a point from control coordinates into objectsCanvas coordinates before
            // geographic conversion.
            Point point = TransformToVisual(objectsCanvas).Transform(p);
            return MapMath.PixelToGeo(point);
        }

        private void Initialize()
        {
            Content = layoutRoot;
            // objectsCanvas is added first. The tile image is inserted beneath it later, in
            // InitOnce.
            layoutRoot.Children.Add(objectsCanvas);
            (MapObjects as ObservableCollection<MapObject>).CollectionChanged += MapObjectsCollectionChangedEventHandler;
            (Layers as ObservableCollection<MapLayer>).CollectionChanged += MapLayersCollectionChangedEventHandler;
            map.ViewportChanged += ViewPortChangedEventHandler;

            layoutRoot.DoubleTap += DoubleTapEventHandler;
            layoutRoot.ManipulationStarted += ManipulationStartedEventHandler;
            layoutRoot.ManipulationDelta += ManipulationDeltaEventHandler;
            layoutRoot.ManipulationCompleted += ManipulationCompletedEventHandler;
            layoutRoot.Loaded += LoadedEventHandler;
            // SizeChanged can trigger InitOnce even before Loaded fires.
            SizeChanged += MapControlSizeChanged;
            // Panning, pinching and suppression of intermediate CenterChanged events are all on by
            // default.
            PanEnabled = PinchStretchEnabled = IgnoreIntermediateCenterChange = true;

            tileRedrawTimer.Interval = TimeSpan.FromSeconds(2);
            tileRedrawTimer.Tick += RedrawTile;

            // Detached again in Dispose.
            Configuration.ConfigurationChanged += Configuration_ConfigurationChanged;
        }

        private void InitTileSize(MapTileResolution resolution)
        {
            if (resolution == MapTileResolution.Auto)
            {
                // Auto resolves to 256-pixel tiles.
                resolution = MapTileResolution.R256;
            }

            // The enum's underlying integer value becomes TileSize. SetupScaleUi compares against
            // it.
            TileSize = Convert.ToInt32(resolution);
        }

        private void UpdateTransforms()
        {
            // Centres the map element, which is larger than the control, so the offset is negative
            // and splits the overhang evenly on both sides.
            translateTransform.X = (ActualWidth - map.ActualWidth) / 2.0;
            translateTransform.Y = (ActualHeight - map.ActualHeight) / 2.0;

            // One unit of objectsCanvas becomes the full rendered map width times the zoom scale.
            scaleTransform.ScaleX = scaleTransform.ScaleY = map.ActualWidth * Scale;

            TransformCollection trParent = new TransformCollection();
            trParent.Add(translateTransform);
            // The tile image gets only the translation, because MultiScaleImage zooms itself
            // through its viewport.
            map.RenderTransform = new TransformGroup()
            {
                Children = trParent
            };

            // Objects are scaled first and then translated, matching where the translated tile
            // image draws the same point.
            layerTransform.Children = new TransformCollection() { scaleTransform, translateTransform };

            objectsCanvas.RenderTransform = layerTransform;
            reverseScaleTransform.ScaleX = 1.0 / scaleTransform.ScaleX;
            reverseScaleTransform.ScaleY = 1.0 / scaleTransform.ScaleY;
        }

        /// <summary>
        /// Called through the dispatcher from the Center setter. It only moves the viewport,
        /// without zooming.
        /// </summary>
        private void JumpToLocation(GeoCoordinate coordinate)
        {
            if (coordinate == null)
            {
                return;
            }

            // A zoom animation is still running, so the request is stored and replayed by
            // ViewPortChangedEventHandler. A newer request replaces an older one.
            if (isZooming)
            {
                delayedSetCenter = () => { Center = coordinate; };
                return;
            }

            bool previousVal = map.UseSprings;
            // Springs are switched off so the jump is immediate rather than animated, then
            // restored afterwards.
            map.UseSprings = false;

            Point newPosition = map.GeoToNormalized(coordinate);
            double visibleHeight = base.Clip.Bounds.Height * map.ViewportWidth / base.Clip.Bounds.Width;
            double visibleWidth = map.ViewportWidth / 2;
            // The origin is set half a viewport width up and to the left of the target. The
            // vertical offset also uses half the viewport width.
            Point posLeterato = new Point()
            {
                X = newPosition.X - (map.ViewportWidth / 2),
                Y = newPosition.Y - visibleWidth
            };

            SetViewportOrigin(posLeterato);
            Action adjustBoundaries = () => { AdjustMapBoundaries(); };
            // Boundary clamping is queued to run after the new origin has been applied.
            this.Dispatcher.BeginInvoke(adjustBoundaries);

            map.UseSprings = previousVal;
        }

        private void AddMapObject(MapObject obj)
        {
            if (mapInitialized != MapInitState.Initialized)
            {
                Action action = () => { AddMapObject(obj); };
                delayedActions.Add(action);
                return;
            }

            // Gives the object a back-reference to this map before its visuals are added.
            obj.Map = this;

            MapPolyline poly = obj as MapPolyline;
            if (poly != null)
            {
                // A polyline contributes several elements, so each of its Contents is added to the
                // canvas.
                for (int i = 0; i < poly.Contents.Count; ++i)
                {
                    objectsCanvas.Children.Add(poly.Contents[i]);
                }

                // The collection already contains the new object when this runs, so MaxZoomLevel
                // may have dropped to 16. At zoom 18, adding a polyline that has contents zooms
                // out to 16.
                if (ZoomLevel > MaxZoomLevel && poly.Contents.Count > 0)
                {
                    ZoomLevel = MaxZoomLevel;
                    return;
                }
            }
            else
            {
                objectsCanvas.Children.Add(obj.Content);
            }
        }

        private void RemoveMapObject(MapObject obj)
        {
            if (mapInitialized != MapInitState.Initialized)
            {
                Action action = () => { RemoveMapObject(obj); };
                delayedActions.Add(action);
                return;
            }

            // Clears the back-reference set by AddMapObject.
            obj.Map = null;

            MapPolyline poly = obj as MapPolyline;
            if (poly != null)
            {
                for (int i = 0; i < poly.Contents.Count; ++i)
                {
                    objectsCanvas.Children.Remove(poly.Contents[i]);
                }

                return;
            }

            objectsCanvas.Children.Remove(obj.Content);
        }

        private void ZoomTo(double factor, Point point)
        {
            // Before the service is ready there are no zoom limits to apply, so the request is
            // ignored.
            if (mapInitialized != MapInitState.Initialized || mapTilerService == null)
            {
                return;
            }

            double maxScale = Math.Pow(2, MaxZoomLevel);
            double minScale = Math.Pow(2, mapTilerService.MinZoomLevel);
            double newScale = factor * Scale;

            // Clamps the target Scale and recomputes the factor so the image zooms by exactly the
            // allowed ratio. For example, Scale 8 with a maximum of 16 turns factor 8 into factor
            // 2.
            if (newScale > maxScale)
            {
                newScale = maxScale;
                factor = newScale / Scale;
            }

            if (newScale < minScale)
            {
                newScale = minScale;
                factor = newScale / Scale;
            }

            // Skips the work when already at the limit, for example a zoom-in at maximum, where
            // newScale equals Scale.
            if (newScale != Scale && newScale <= maxScale && newScale >= minScale)
            {
                int oldZoom = ZoomLevel;
                Scale = newScale;
                // The point arrives in map element pixels and is converted to the logical
                // coordinates that ZoomAboutLogicalPoint expects.
                Point point_2 = map.ElementToLogicalPoint(point);
                // Set before starting the zoom, so a Center set during the animation is deferred
                // until ViewportChanged.
                isZooming = true;
                map.ZoomAboutLogicalPoint(factor, point_2.X, point_2.Y);
                UpdateMinimap();
                UpdateScale();

                // Fires only when the rounded level changes, so small pinch steps within a level
                // raise nothing.
                if (oldZoom != ZoomLevel && ZoomLevelChanged != null)
                {
                    Dispatcher.BeginInvoke(() => ZoomLevelChanged(this, new EventArgs<double>(ZoomLevel)));
                }

                NotifyCenterChanged();
            }
        }

        private Point GetNormalizedScreenCenter()
        {
            // Midpoint of the visible logical box. It is already in logical coordinates, so
            // ZoomByFactor can use it without conversion.
            Rect rect = LogicalBox;
            return new Point((rect.Left + rect.Right) / 2.0, (rect.Top + rect.Bottom) / 2.0);
        }

        private double GetVisibleViewportHeight()
        {
            return ActualHeight * map.ViewportWidth / ActualWidth;
        }

        private void ZoomByFactor(double factor)
        {
            ZoomByFactor(factor, GetNormalizedScreenCenter());
        }

        private void ZoomByFactor(double factor, Point point)
        {
            // A factor of 1 changes nothing. Without the service there are no level limits to
            // apply.
            if (factor == 1.0 || mapTilerService == null)
            {
                return;
            }

            // Works in whole levels. At zoom 3, factor 4 requests level 5, which is then limited
            // to the service range by MapMath.Cut.
            double requestedZoom = Math.Log(factor, 2.0) + this.ZoomLevel;
            requestedZoom = MapMath.Cut(requestedZoom, mapTilerService.MinZoomLevel, MaxZoomLevel);
            // Zooms only when the rounded target differs from the current level.
            if (Convert.ToInt32(requestedZoom) != this.ZoomLevel)
            {
                int oldZoom = ZoomLevel;
                // Scale is set to an exact power of two for the target level.
                Scale = Math.Pow(2, requestedZoom);
                isZooming = true;
                // The point is passed as a logical coordinate, unlike ZoomTo, which converts from
                // element pixels.
                map.ZoomAboutLogicalPoint(factor, point.X, point.Y);
                UpdateMinimap();
                UpdateScale();
                if (oldZoom != ZoomLevel && ZoomLevelChanged != null)
                {
                    Dispatcher.BeginInvoke(() => ZoomLevelChanged(this, new EventArgs<double>(ZoomLevel)));
                }
            }
        }

        private void SetViewportOrigin(Point point)
        {
            // Ignores unchanged origins, so repeated clamping does not raise CenterChanged again.
            if (map.ViewportOrigin != point)
            {
                map.ViewportOrigin = point;
                // Keeps the objects and every layer transformed about the same point as the tiles,
                // so they stay aligned while panning.
                objectsCanvas.RenderTransformOrigin = point;
                foreach (MapLayer layer in this.Layers)
                {
                    layer.Content.RenderTransformOrigin = point;
                }

                NotifyCenterChanged();
            }
        }

        private void InitOnce()
        {
            // Loaded and SizeChanged can both call this. The Initializing state makes any later
            // call return at once.
            if (mapInitialized != MapInitState.NotInitialized)
            {
                return;
            }

            mapInitialized = MapInitState.Initializing;
            // Must precede SetupScaleUi, which reads TileSize to build the ruler table.
            InitTileSize(MapTileResolution.Auto);
            objectsCanvas.RenderTransformOrigin = map.ViewportOrigin;

            // Index 0 places the tiles beneath objectsCanvas and everything added after it.
            layoutRoot.Children.Insert(0, map);

            SetupCopyrightUi();
            SetupScaleUi();
            SetupMinimap();
            SetupZoomUi();

            // In a designer the UI is built but no network query starts, so the map stays in the
            // Initializing state.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                return;
            }

            InitMapTilerService();
        }

        private void InitMapTilerService()
        {
            // Clears any cached reply before querying, so a retry or a configuration change asks
            // the server again.
            MapTilerServiceQuery.ClearCache();
            MapTilerServiceQuery tilergate = new MapTilerServiceQuery();

            tilergate.QueryCompleted += (ser, ev) =>
            {
                // A successful reply carries the service in UserState. Setup continues on the UI
                // thread.
                if (ev.Error == null)
                {
                    Action completed = () => OnMapTilerServiceInitialized(ev.UserState);
                    Dispatcher.BeginInvoke(completed);
                    return;
                }

                // Up to five retries, each queued on the dispatcher, which gives six attempts in
                // total.
                if (retryCount < 5)
                {
                    ++retryCount;
                    Action requestAgainAction = () => InitMapTilerService();
                    Dispatcher.BeginInvoke(requestAgainAction);
                    return;
                }

                string errorText = "Failed to communicate with server";
                if (ev.Error is WebException)
                {
                    var webException = ev.Error as WebException;
                    if (webException.Response is HttpWebResponse)
                    {
                        var httpWebResponse = webException.Response as HttpWebResponse;
                        // An HTTP 403 reply is reported as bad credentials. Any other failure
                        // keeps the generic message.
                        if (httpWebResponse.StatusCode == HttpStatusCode.Forbidden)
                        {
                            errorText = "Invalid AppId/Token";
                        }
                    }
                }

                // The text is updated on the UI thread, and the event is then raised in a further
                // dispatcher turn.
                Action mapUpdated = () =>
                {
                    copyrightTextForCurentView.Text = errorText;
                    if (MapConnectionFailed != null)
                    {
                        Dispatcher.BeginInvoke(() => MapConnectionFailed(this, EventArgs.Empty));
                    }
                };

                Dispatcher.BeginInvoke(mapUpdated);
            };

            try
            {
                tilergate.StartAsync();
            }
            catch (KeyNotFoundException)
            {
                Action action = () => { copyrightTextForCurentView.Text = "Error authenticating with server"; };
                Dispatcher.BeginInvoke(action);
                if (MapAuthenticationFailed != null)
                {
                    Dispatcher.BeginInvoke(() => MapAuthenticationFailed(this, EventArgs.Empty));
                }
            }
        }

        private void SetMapMode(string mode)
        {
            if (string.IsNullOrWhiteSpace(mode))
            {
                throw new ArgumentNullException("Mode must be set to a valid value.");
            }

            // Setting the current mode again is a no-op.
            if (modeName != mode)
            {
                TileSource provider = providers.FirstOrDefault(x => x.Scheme == mode);

                // The mode must have both a built provider and the service's support. Otherwise
                // ArgumentException is thrown, and modeName and the tile source stay unchanged.
                if (provider != null && mapTilerService.SupportedModes.Contains(mode))
                {
                    modeName = mode;
                    // Switching the MultiScaleImage source swaps the tiles shown.
                    map.Source = provider;

                    if (ModeChanged != null)
                    {
                        Dispatcher.BeginInvoke(() => ModeChanged(this, new EventArgs<string>(mode)));
                    }

                    UpdateCopyrightString();
                    return;
                }
                else
                {
                    throw new ArgumentException("Scheme: " + mode + " is not supported.");
                }
            }
        }

        private void NotifyCenterChanged()
        {
            // The check runs when the dispatcher executes the lambda, so the manipulation state at
            // that moment decides the outcome.
            Dispatcher.BeginInvoke(() =>
            {
                if (CenterChanged != null)
                {
                    // Equivalent to raising unless suppression is on and a manipulation is in
                    // progress.
                    if (!IgnoreIntermediateCenterChange || (IgnoreIntermediateCenterChange && !manipulationInProgress))
                    {
                        CenterChanged(this, new EventArgs<GeoCoordinate>(Center));
                    }
                }
            });
        }

        private void DoubleTapEventHandler(object sender, GestureEventArgs e)
        {
            // A factor of 8 is three levels deeper, about the tapped point in map element pixels.
            // ZoomTo clamps it at the maximum level.
            ZoomTo(8, e.GetPosition(map));
        }

        private void ManipulationStartedEventHandler(object sender, ManipulationStartedEventArgs e)
        {
            manipulationInProgress = true;
        }

        private void ManipulationDeltaEventHandler(object sender, ManipulationDeltaEventArgs e)
        {
            if (e.Handled)
            {
                return;
            }

            double ZoomScaleFactor;
            Point direction;
            Point pp;

            // Treated as a pinch only when both scale components are positive and move the same
            // way, both below 1 or both above 1. Mixed deltas fall through to the pan test.
            if ((e.DeltaManipulation.Scale.X > 0 && e.DeltaManipulation.Scale.Y > 0) && ((e.DeltaManipulation.Scale.X < 1 && e.DeltaManipulation.Scale.Y < 1) || (e.DeltaManipulation.Scale.X > 1 && e.DeltaManipulation.Scale.Y > 1)))
            {
                if (PinchStretchEnabled)
                {
                    // The larger component is used and capped at 1.3, so a fast stretch zooms at
                    // most 30% per delta. Shrinking is limited only by ZoomTo's minimum.
                    ZoomScaleFactor = Math.Max(e.DeltaManipulation.Scale.X, e.DeltaManipulation.Scale.Y);
                    ZoomScaleFactor = Math.Min(ZoomScaleFactor, 1.3);
                    // The gesture origin is converted from its container into map element pixels,
                    // which is what ZoomTo expects.
                    ZoomTo(ZoomScaleFactor, e.ManipulationContainer.TransformToVisual(map).Transform(e.ManipulationOrigin));
                }

                // When pinching is disabled the event is left unhandled, so it can continue to
                // other handlers.
                e.Handled = gestureStartEventHandled = PinchStretchEnabled;
                return;
            }
            else if (e.DeltaManipulation.Scale.X == 0 && e.DeltaManipulation.Scale.Y == 0)
            {
                if (PanEnabled)
                {
                    direction = new Point();
                    // Normally converts pixels to viewport units by dividing by the map's pixel
                    // width and multiplying by ViewportWidth. The vertical axis is also divided by
                    // width, because viewport coordinates are measured in image widths.
                    if ((Math.Abs(e.ManipulationOrigin.X) > 1) || (Math.Abs(e.ManipulationOrigin.Y) > 1) || (Math.Abs(e.DeltaManipulation.Translation.X) > 1) || (Math.Abs(e.DeltaManipulation.Translation.Y) > 1))
                    {
                        direction.X = e.DeltaManipulation.Translation.X / map.ActualWidth * map.ViewportWidth;
                        direction.Y = e.DeltaManipulation.Translation.Y / map.ActualWidth * map.ViewportWidth;
                    }
                    else
                    {
                        // When both origin and translation are within one pixel, the raw
                        // translation is used as-is.
                        direction = e.DeltaManipulation.Translation;
                    }

                    pp = map.ViewportOrigin;
                    // The origin moves against the finger so the content follows it. Dragging 100
                    // px right on a 1000 px map with ViewportWidth 0.25 lowers X by 0.025.
                    pp.X -= direction.X;
                    pp.Y -= direction.Y;
                    SetViewportOrigin(pp);
                    // Boundary clamping waits until the manipulation completes, so the map can be
                    // dragged past its edges during a pan.
                    UpdateMinimap();
                }

                e.Handled = gestureStartEventHandled = PanEnabled;
            }
        }

        private void ManipulationCompletedEventHandler(object sender, ManipulationCompletedEventArgs e)
        {
            // Snaps a pinch-zoomed Scale back to a power of two. For Scale 5.5 the rounded level
            // is 2 (4), the neighbour is 3 (8), and 4 is nearer.
            double actualZoom = Math.Pow(2, ZoomLevel);

            if (Scale != actualZoom)
            {
                int zoomLevel = ZoomLevel + ((Scale > actualZoom) ? +1 : -1);
                // Keeps the neighbouring level only if its power of two is linearly closer to
                // Scale than the current one.
                zoomLevel = Math.Abs(Math.Pow(2, zoomLevel) - Scale) > Math.Abs(actualZoom - Scale) ? ZoomLevel : zoomLevel;

                // Turns the chosen level into a relative factor. In the 5.5 example, 4 / 5.5 ≈
                // 0.727 brings Scale to exactly 4.
                actualZoom = Math.Pow(2, zoomLevel) / Scale;
                // The origin is converted into map element coordinates, as in the pinch itself.
                ZoomTo(actualZoom, e.ManipulationContainer.TransformToVisual(map).Transform(e.ManipulationOrigin));
            }

            // Pulls the viewport back inside the map after any overshoot from panning.
            AdjustMapBoundaries();
            e.Handled = gestureStartEventHandled;
            manipulationInProgress = false;
            if (IgnoreIntermediateCenterChange)
            {
                NotifyCenterChanged();
            }
        }

        private void AdjustMapBoundaries()
        {
            // Clamps the current origin and applies it only if clamping actually moved it.
            Point adjustedVpOigin = AdjustPointWithinBounds(map.ViewportOrigin);

            if (adjustedVpOigin.X != map.ViewportOrigin.X || adjustedVpOigin.Y != map.ViewportOrigin.Y)
            {
                this.SetViewportOrigin(adjustedVpOigin);
            }
        }

        private void Configuration_ConfigurationChanged(object sender, EventArgs<string> e)
        {
            // Only the server-region setting needs the tile sources rebuilt; other configuration
            // keys are ignored.
            if (e.Value == "UseChinaServers")
            {
                // Providers are rebuilt from the new service reply in
                // OnMapTilerServiceInitialized.
                providers.Clear();

                Action requestAgainAction = () => InitMapTilerService();
                this.Dispatcher.BeginInvoke(requestAgainAction);
            }
        }

        private Point AdjustPointWithinBounds(Point point)
        {
            // The translation is negative when the map is larger than the control. Expressed in
            // viewport units it becomes a negative minimum, so the overhang can be scrolled into
            // view.
            double mapLeftBound = translateTransform.X / map.Width * map.ViewportWidth;
            double mapTopBound = translateTransform.Y / map.Height * map.ViewportWidth;

            if (point.X < mapLeftBound)
            {
                point.X = mapLeftBound;
            }

            if (point.Y < mapTopBound)
            {
                point.Y = mapTopBound;
            }

            // The right and bottom limits are 1 − ViewportWidth plus the overhang. Example: 400 px
            // control, 800 px map, ViewportWidth 0.5 gives X in [−0.125, 0.625].
            if (point.X > 0)
            {
                if (point.X > (1 - map.ViewportWidth + Math.Abs(mapLeftBound)))
                {
                    point.X = 1 - map.ViewportWidth + Math.Abs(mapLeftBound);
                }
            }

            // The vertical limit also uses ViewportWidth, because viewport coordinates are
            // measured in image widths.
            if (point.Y > 0)
            {
                if (point.Y > (1 - map.ViewportWidth + Math.Abs(mapTopBound)))
                {
                    point.Y = 1 - map.ViewportWidth + Math.Abs(mapTopBound);
                }
            }

            return point;
        }

        private void LoadedEventHandler(object sender, RoutedEventArgs e)
        {
            // Initializes only if the control has a real size and the tile image has not been
            // attached yet. Otherwise SizeChanged handles it later.
            if (map.Parent == null && mapInitialized == MapInitState.NotInitialized && this.ActualHeight > 0 && ActualWidth > 0)
            {
                InitOnce();
            }
        }

        private void MapControlSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A first size change initializes even if Loaded has not yet fired.
            if (mapInitialized == MapInitState.NotInitialized)
            {
                InitOnce();
            }

            // Clips to the control bounds, because the map element extends past them on every
            // side.
            RectangleGeometry clip = new RectangleGeometry() { Rect = new Rect(0, 0, e.NewSize.Width, e.NewSize.Height) };

            // The blur factor depends on the pixel area: below 40000 and from 200000 up it is 1,
            // and in between it is 0.8.
            if (e.NewSize.Width * e.NewSize.Height < 40000)
            {
                map.BlurFactor = 1;
            }
            else if (e.NewSize.Width * e.NewSize.Height < 200000)
            {
                map.BlurFactor = 0.8;
            }
            else
            {
                map.BlurFactor = 1;
            }

            base.Clip = clip;
            // The map is made square with side diag + max(diag − w, diag − h). For 480×800 that is
            // about 933 + 453 ≈ 1386 px, larger than the diagonal.
            double sqrt = Math.Sqrt(Math.Pow(this.ActualWidth, 2) + Math.Pow(this.ActualHeight, 2));
            double d = Math.Max(sqrt - this.ActualWidth, sqrt - this.ActualHeight);

            map.Width = map.Height = d + sqrt;

            // Recentres the enlarged map and rescales the objects for the new size.
            UpdateTransforms();
        }

        private void OnMapTilerServiceInitialized(MapTilerService service)
        {
            mapTilerService = service;
            InitiateProviders();

            // The map is still Initializing here, so SetMapMode is called directly; the Mode
            // setter would only queue the call.
            SetMapMode(mapTilerService.SupportedModes.First());
            UpdateCopyrightString();

            if (MapInitialized != null)
            {
                // Queued ahead of the replayed setters, so listeners are notified before delayed
                // actions run.
                Dispatcher.BeginInvoke(() => MapInitialized(this, EventArgs.Empty));
            }

            // Must be set before the replay, so the queued setters run for real instead of
            // queueing themselves again.
            mapInitialized = MapInitState.Initialized;
            foreach (var action in delayedActions)
            {
                // Actions are dispatched rather than invoked, so they run in their original order
                // after this method returns.
                this.Dispatcher.BeginInvoke(action);
            }
            
            delayedActions.Clear();
        }

        private void InitiateProviders()
        {
            foreach (var mode in mapTilerService.SupportedModes)
            {
                // Each provider gets the mode name, tile size, a level limit two above the service
                // maximum, and any overlay already set.
                providers.Add(new TileSource(mode, TileSize, mapTilerService.MaxZoomLevel + 2, tileOverlay));
            }
        }

        private void MapObjectsCollectionChangedEventHandler(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Reset carries no OldItems, so the canvas is emptied directly.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                objectsCanvas.Children.Clear();
            }

            // Old items are removed before new ones are added, which handles Replace correctly.
            if (e.OldItems != null)
            {
                foreach (MapObject obj in e.OldItems)
                {
                    RemoveMapObject(obj);
                }
            }

            if (e.NewItems != null)
            {
                foreach (MapObject obj in e.NewItems)
                {
                    AddMapObject(obj);
                }
            }
        }

        private void MapLayersCollectionChangedEventHandler(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (MapLayer layer in e.NewItems)
                {
                    // Layer content is added on top of the existing children and shares
                    // layerTransform with objectsCanvas, so it moves with the tiles.
                    layoutRoot.Children.Add(layer.Content);
                    layer.Content.RenderTransform = layerTransform;
                    layer.Content.RenderTransformOrigin = map.ViewportOrigin;
                    layer.Map = this;
                }
            }

            if (e.OldItems != null)
            {
                foreach (MapLayer layer in e.OldItems)
                {
                    // Detaches the layer's content and clears its map reference.
                    layoutRoot.Children.Remove(layer.Content);
                    layer.Map = null;
                }
            }
        }

        private void ViewPortChangedEventHandler(object sender, RoutedEventArgs e)
        {
            // Fires when the viewport settles after a zoom or jump. This ends the zooming state
            // and releases any deferred centre request.
            isZooming = false;
            if (delayedSetCenter != null)
            {
                Dispatcher.BeginInvoke(delayedSetCenter);
                delayedSetCenter = null;
            }

            // Resynchronizes every overlay's transform origin with the settled viewport.
            objectsCanvas.RenderTransformOrigin = map.ViewportOrigin;
            foreach (MapLayer layer in Layers)
            {
                layer.Content.RenderTransformOrigin = map.ViewportOrigin;
            }

            // Recomputes the object scale from the final map width and Scale, and keeps
            // ReverseScale its reciprocal.
            this.scaleTransform.ScaleX = scaleTransform.ScaleY = this.map.ActualWidth * Scale;
            ReverseScale.ScaleX = ReverseScale.ScaleY = 1.0 / scaleTransform.ScaleX;
        }

        private void RedrawTile(object sender, EventArgs e)
        {
            // Runs on each two-second timer tick while an overlay is set.
            map.UseLayoutRounding = false;
        }

        /// <summary>
        /// Values advance in order: InitOnce sets Initializing, and OnMapTilerServiceInitialized
        /// sets Initialized.
        /// </summary>
        private enum MapInitState
        {
            NotInitialized = 0,
            Initializing = 1,
            Initialized = 2
        }
    }
}
