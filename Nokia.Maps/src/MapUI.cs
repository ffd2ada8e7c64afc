using System;
using System.Collections;
using System.Collections.Generic;
using System.Device.Location;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Nokia.Maps.Services;
using Nokia.Maps.Resources;

namespace Nokia.Maps
{
    /// <summary>
    /// Hosts a map control.
    /// </summary>
    public partial class Map
    {
        private Grid copyrightGrid;
        private TextBlock copyrightTextForCurentView;
        private System.Windows.Controls.Image copyrightLogo;
        private ScreenPosition copyrightPosition;

        private Grid scaleRulerGrid;
        private TextBlock scaleRuler;
        private ScreenPosition scaleRulerPosition;
        private System.Windows.Controls.Image scaleRulerImage;
        private bool showScale;
        private List<KeyValuePair<int, string>> rulerKvp;

        private Grid minimapGrid;
        private ScreenPosition minimapPosition;
        private bool showMinimap;
        private BitmapImage minimapBitmapSource;

        private Grid zoomButtonsGrid;
        private ScreenPosition zoomButtonsPosition;
        private bool showZoomButtons;

        /// <summary>
        /// Exposes the tile image to other code in the assembly.
        /// </summary>
        internal MultiScaleImage MSI
        {
            get
            {
                return map;
            }
        }

        private void SetupCopyrightUi()
        {
            copyrightTextForCurentView = new TextBlock()
            {
                Text = "Communicating with server...",
                TextWrapping = TextWrapping.Wrap,
                AllowDrop = false,
                FontSize = 11
            };

            BitmapImage imageSource = new BitmapImage();
            ResourceManager resources = new ResourceManager("Nokia.Maps.g", Assembly.GetExecutingAssembly());

            var resources1 = resources.GetResourceSet(CultureInfo.CurrentCulture, true, true).Cast<DictionaryEntry>();
            // Looks the logo up by its resource key in the resource set for the current culture.
            Stream imagestream = resources1.FirstOrDefault(x => x.Key.Equals("resources/nokialogo.png")).Value as Stream;
            imageSource.SetSource(imagestream);
            this.copyrightLogo = new System.Windows.Controls.Image { Source = imageSource, Stretch = Stretch.None };
            this.copyrightGrid = new System.Windows.Controls.Grid() { Opacity = 1 };
            copyrightGrid.RowDefinitions.Add(new RowDefinition());
            copyrightGrid.ColumnDefinitions.Add(new ColumnDefinition());

            System.Windows.Controls.Grid copyrightGridInner = new System.Windows.Controls.Grid();
            copyrightGridInner.RowDefinitions.Add(new RowDefinition());
            copyrightGridInner.RowDefinitions.Add(new RowDefinition());
            copyrightGridInner.ColumnDefinitions.Add(new ColumnDefinition());
            copyrightGridInner.Children.Add(copyrightLogo);
            copyrightGridInner.Children.Add(copyrightTextForCurentView);
            // Two rows, the logo above the text, inset 15 pixels from the control edge.
            copyrightGridInner.Margin = new System.Windows.Thickness(15);
            copyrightLogo.SetValue(Grid.RowProperty, 0);
            copyrightTextForCurentView.SetValue(Grid.RowProperty, 1);
            copyrightGrid.Children.Add(copyrightGridInner);
            SetGridPosition(copyrightGrid, CopyrightPosition);

            layoutRoot.Children.Add(copyrightGrid);
        }

        private void UpdateCopyrightString()
        {
            Action updateCopyrightText = () =>
            {
                // Runs through the dispatcher, so Mode, GeoBox and ZoomLevel are read when it
                // executes. Called during initialization, this is after the map has become
                // Initialized, so GeoBox is real.
                copyrightTextForCurentView.Text = this.mapTilerService.GetCopyrightString(this.Mode, this.GeoBox, this.ZoomLevel);
            };

            Dispatcher.BeginInvoke(updateCopyrightText);
        }

        private void SetupScaleUi()
        {
            // With R128 tiles an extra 4000km entry is added first, shifting every later label up
            // one zoom index.
            if (TileSize == Convert.ToInt32(MapTileResolution.R128))
            {
                rulerKvp.Add(new KeyValuePair<int, string>(86, "4000km"));
            }

            // Entries are indexed by zoom level. Key is the bar image width in pixels and Value is
            // its label. With 256-pixel tiles, 21 entries cover levels 0 to 20.
            rulerKvp.Add(new KeyValuePair<int, string>(86, "2000km"));
            rulerKvp.Add(new KeyValuePair<int, string>(86, "1000km"));
            rulerKvp.Add(new KeyValuePair<int, string>(86, "500km"));
            rulerKvp.Add(new KeyValuePair<int, string>(138, "400km"));
            rulerKvp.Add(new KeyValuePair<int, string>(138, "200km"));
            rulerKvp.Add(new KeyValuePair<int, string>(138, "100km"));
            rulerKvp.Add(new KeyValuePair<int, string>(138, "50km"));
            rulerKvp.Add(new KeyValuePair<int, string>(110, "20km"));
            rulerKvp.Add(new KeyValuePair<int, string>(110, "10km"));
            rulerKvp.Add(new KeyValuePair<int, string>(110, "5km"));
            rulerKvp.Add(new KeyValuePair<int, string>(88, "2km"));
            rulerKvp.Add(new KeyValuePair<int, string>(88, "1km"));
            rulerKvp.Add(new KeyValuePair<int, string>(88, "500m"));
            rulerKvp.Add(new KeyValuePair<int, string>(140, "400m"));
            rulerKvp.Add(new KeyValuePair<int, string>(140, "200m"));
            rulerKvp.Add(new KeyValuePair<int, string>(140, "100m"));
            rulerKvp.Add(new KeyValuePair<int, string>(140, "50m"));
            rulerKvp.Add(new KeyValuePair<int, string>(140, "25m"));
            rulerKvp.Add(new KeyValuePair<int, string>(112, "10m"));
            rulerKvp.Add(new KeyValuePair<int, string>(112, "5m"));
            rulerKvp.Add(new KeyValuePair<int, string>(90, "2m"));

            BitmapImage imageSource = new BitmapImage();
            ResourceManager resources = new ResourceManager("Nokia.Maps.g", Assembly.GetExecutingAssembly());

            var resources1 = resources.GetResourceSet(CultureInfo.CurrentCulture, true, true).Cast<DictionaryEntry>();
            Stream imagestream = resources1.FirstOrDefault(x => x.Key.Equals("resources/lrg_map_scale_bar.png")).Value as Stream;
            imageSource.SetSource(imagestream);
            this.scaleRulerImage = new System.Windows.Controls.Image { Source = imageSource, Stretch = Stretch.Uniform};
            this.scaleRuler = new TextBlock()
            {
                Foreground = new SolidColorBrush()
                {
                    Color = Color.FromArgb(255, 0, 0, 0)
                },
                Text = "How far?",
                TextWrapping = TextWrapping.Wrap,
                AllowDrop = false,
                FontSize = 11
            };

            scaleRuler.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            this.scaleRulerGrid = new System.Windows.Controls.Grid() { };
            scaleRulerGrid.RowDefinitions.Add(new RowDefinition());
            scaleRulerGrid.ColumnDefinitions.Add(new ColumnDefinition());

            System.Windows.Controls.Grid scaleRulerGridInner = new System.Windows.Controls.Grid();
            scaleRulerGridInner.RowDefinitions.Add(new RowDefinition());
            scaleRulerGridInner.RowDefinitions.Add(new RowDefinition());
            scaleRulerGridInner.ColumnDefinitions.Add(new ColumnDefinition());
            scaleRulerGridInner.Children.Add(scaleRuler);
            scaleRulerGridInner.Children.Add(scaleRulerImage);
            scaleRulerGridInner.Margin = new System.Windows.Thickness(15);
            // Shrinks or stretches the ruler horizontally by the control width at setup time,
            // relative to 450 pixels.
            scaleRulerGridInner.RenderTransform = new ScaleTransform() { ScaleX = this.ActualWidth / 450 };
            scaleRuler.SetValue(Grid.RowProperty, 0);
            scaleRulerImage.SetValue(Grid.RowProperty, 1);

            scaleRulerGrid.Children.Add(scaleRulerGridInner);
            SetGridPosition(scaleRulerGrid, this.scaleRulerPosition);

            layoutRoot.Children.Add(scaleRulerGrid);
            // Hidden until ShowScaleBar is set to true.
            scaleRulerGrid.Visibility = Visibility.Collapsed;
        }

        private void UpdateScale()
        {
            if (!showScale)
            {
                return;
            }

            // Uses the zoom level as an index. At level 5 with 256-pixel tiles this shows "100km"
            // with a 138-pixel bar.
            scaleRuler.Text = rulerKvp[ZoomLevel].Value;
            this.scaleRulerImage.Width = rulerKvp[ZoomLevel].Key;
        }

        private void SetupZoomUi()
        {
            var bmpResourceIn = new BitmapImage();
            var bmpResourceOut = new BitmapImage();

            ResourceManager resources = new ResourceManager("Nokia.Maps.g", Assembly.GetExecutingAssembly());
            var resources1 = resources.GetResourceSet(CultureInfo.CurrentCulture, true, true).Cast<DictionaryEntry>();
            Stream imageStreamIn = resources1.FirstOrDefault(x => x.Key.Equals("resources/map.zoom.in.png")).Value as Stream;
            Stream imageStreamOut = resources1.FirstOrDefault(x => x.Key.Equals("resources/map.zoom.out.png")).Value as Stream;

            bmpResourceIn.SetSource(imageStreamIn);
            bmpResourceOut.SetSource(imageStreamOut);

            System.Windows.Controls.Image imageIn = new System.Windows.Controls.Image()
            {
                Source = bmpResourceIn,
                Stretch = Stretch.None
            };

            // Each button responds to both a mouse press and a double tap.
            imageIn.MouseLeftButtonDown += ZoomInClicked;
            imageIn.DoubleTap += ZoomInDoubleTap;
            imageIn.MaxWidth = 84;

            System.Windows.Controls.Image imageOut = new System.Windows.Controls.Image()
            {
                Source = bmpResourceOut,
                Stretch = Stretch.None
            };

            imageOut.MaxWidth = 84;
            imageOut.MouseLeftButtonDown += ZoomOutClicked;
            imageOut.DoubleTap += ZoomOutDoubleTap;

            zoomButtonsGrid = new System.Windows.Controls.Grid() { };
            zoomButtonsGrid.RowDefinitions.Add(new RowDefinition());
            zoomButtonsGrid.ColumnDefinitions.Add(new ColumnDefinition());
            
            Grid innerZoomButtonsGrid = new System.Windows.Controls.Grid() { };
            innerZoomButtonsGrid.RowDefinitions.Add(new RowDefinition());
            innerZoomButtonsGrid.ColumnDefinitions.Add(new ColumnDefinition());
            innerZoomButtonsGrid.ColumnDefinitions.Add(new ColumnDefinition());

            // Pushes the zoom-in button away from zoom-out by a gap equal to its own bitmap's
            // pixel width.
            imageIn.Margin = new Thickness(bmpResourceIn.PixelWidth, 0, 0, 0);
            innerZoomButtonsGrid.Children.Add(imageOut);
            innerZoomButtonsGrid.Children.Add(imageIn);

            // Zoom-out goes in the left column and zoom-in in the right.
            Grid.SetColumn(imageOut, 0);
            Grid.SetColumn(imageIn, 1);
            
            zoomButtonsGrid.Children.Add(innerZoomButtonsGrid);
            SetGridPosition(zoomButtonsGrid, this.zoomButtonsPosition);

            layoutRoot.Children.Add(zoomButtonsGrid);
            // Hidden until ShowZoomButtons is set to true.
            zoomButtonsGrid.Visibility = Visibility.Collapsed;
        }

        private void ZoomInClicked(object sender, MouseButtonEventArgs e)
        {
            this.ZoomOneLevel(true);
            // Marked handled so the press does not continue on to the map's own input handlers.
            e.Handled = true;
        }

        private void ZoomOutClicked(object sender, MouseButtonEventArgs e)
        {
            this.ZoomOneLevel(false);
            e.Handled = true;
        }

        private void ZoomInDoubleTap(object sender, GestureEventArgs e)
        {
            this.ZoomOneLevel(true);
            e.Handled = true;
        }

        private void ZoomOutDoubleTap(object sender, GestureEventArgs e)
        {
            this.ZoomOneLevel(false);
            e.Handled = true;
        }

        private void ZoomOneLevel(bool zoomIn)
        {
            int requestedZoom = ZoomLevel + (zoomIn ? +1 : -1);
            // Only steps when the next level stays within the service's minimum and current
            // maximum. Otherwise the press does nothing.
            if (MapMath.ValueInRange(requestedZoom, mapTilerService.MinZoomLevel, MaxZoomLevel))
            {
                this.ZoomLevel = requestedZoom;
            }
        }

        private void SetupMinimap()
        {
            minimapBitmapSource = new BitmapImage();
            // The bitmap starts empty. UpdateMinimap later points its UriSource at a rendered
            // image.
            var image = new System.Windows.Controls.Image
            {
                Source = minimapBitmapSource,
                Stretch = Stretch.None,
                Margin = new System.Windows.Thickness(15)
            };

            minimapGrid = new Grid();
            minimapGrid.RowDefinitions.Add(new RowDefinition());
            minimapGrid.ColumnDefinitions.Add(new ColumnDefinition());
            minimapGrid.Children.Add(image);
            image.SetValue(Grid.RowProperty, 0);
            // Placed and then hidden until ShowMinimap is set to true.
            SetGridPosition(minimapGrid, minimapPosition);

            layoutRoot.Children.Add(minimapGrid);
            minimapGrid.Visibility = Visibility.Collapsed;
        }

        private void UpdateMinimap()
        {
            // No request is made while the minimap is hidden.
            if (!showMinimap)
            {
                return;
            }

            try
            {
                RequestURL minimapUrl = new RequestURL(Nokia.Maps.Services.Configuration.UseChinaServers ? Uris.MinimapBaseUrlChina : Uris.MinimapBaseUrl);
                // Coordinates use invariant culture so the URL always has a dot as the decimal
                // separator.
                minimapUrl.AppendQuery("la", this.GeoBox.Center.Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture));
                minimapUrl.AppendQuery("lo", this.GeoBox.Center.Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture));
                minimapUrl.AppendQuery("h", 150);
                minimapUrl.AppendQuery("w", 150);
                // The minimap is two levels further out than the main map, floored at 0. Zoom 6
                // gives 4, and zoom 1 gives 0.
                minimapUrl.AppendQuery("z", (this.ZoomLevel - 2 > 0) ? this.ZoomLevel - 2 : 0);
                minimapUrl.AppendQuery("nord", string.Empty);
                minimapUrl.AppendQuery("nocp", "false");
                minimapUrl.AppendQuery("ml", Nokia.Maps.Services.Configuration.PrimaryLanguageMarcCode);
                minimapUrl.AppendQuery("nodot", "true");
                minimapUrl.AppendQuery("f", 0);
                // The application id and token are URL-encoded before being appended.
                minimapUrl.AppendQuery("AppId", RequestURL.UrlEncode(Nokia.Maps.Services.Configuration.ApplicationId));
                minimapUrl.AppendQuery("AppToken", RequestURL.UrlEncode(Nokia.Maps.Services.Configuration.AuthenticationToken));
                // Setting UriSource makes the bitmap load the image from that address.
                this.minimapBitmapSource.UriSource = new Uri(minimapUrl.ToString());
            }
            catch (ArgumentException)
            {
            }
        }
       
        private void SetGridPosition(Grid grid, ScreenPosition value)
        {
            // The grid is sized to the whole control at its current size, so alignment moves its
            // contents to an edge or corner.
            grid.Width = this.ActualWidth;
            grid.Height = this.ActualHeight;
            int v = (int)value;
            // The bits of the enum's integer value decide placement: bit 1 means bottom (else
            // top), bit 2 means right (else left), and bit 4 forces horizontal centre. A value of
            // 5 gives bottom-centre.
            VerticalAlignment vv = ((v & 1) == 1) ? VerticalAlignment.Bottom : VerticalAlignment.Top;
            HorizontalAlignment h = ((v & 2) == 2) ? HorizontalAlignment.Right : HorizontalAlignment.Left;
            if ((v & 4) == 4)
            {
                h = HorizontalAlignment.Center;
            }

            grid.VerticalAlignment = vv;
            grid.HorizontalAlignment = h;

            // Children receive the same alignment, so the inner content also sits at the chosen
            // edge within the full-size grid.
            foreach (var child in grid.Children)
            {
                var element = child as FrameworkElement;
                element.HorizontalAlignment = h;
                element.VerticalAlignment = vv;
            }
        }
    }
}
