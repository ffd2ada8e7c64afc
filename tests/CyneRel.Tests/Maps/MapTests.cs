using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using CyneRel.Tests.Engine;
using Nokia.Maps;
using Nokia.Maps.Services;
using Xunit;

namespace CyneRel.Tests.Maps
{
    /// <summary>The map library against the stub server, which answers the map hosts through the proxy.</summary>
    [Collection("StubServer")]
    public class MapTests
    {
        public MapTests(StubServerFixture server)
        {
            Configuration.ApplicationId = "YOUR_NOKIA_APP_ID";
            Configuration.AuthenticationToken = "YOUR_NOKIA_AUTH_TOKEN";
            // The global server set (Chinese selects the other one).
            Configuration.PrimaryLanguage = "en";
        }

        [Fact]
        public async Task ReverseGeocodingFillsLocationsWithTheirAddress()
        {
            var done = new TaskCompletionSource<QueryCompletedEventArgs<IEnumerable<Location>>>(TaskCreationOptions.RunContinuationsAsynchronously);
            var query = new ReverseGeocodeQuery { Coordinate = new GeoCoordinate(39.915, 116.404) };
            query.QueryCompleted += (s, e) => done.TrySetResult(e);
            query.StartAsync();

            QueryCompletedEventArgs<IEnumerable<Location>> result = await done.Task.WaitAsync(TimeSpan.FromSeconds(20));
            Assert.Null(result.Error);
            List<Location> locations = result.UserState.ToList();
            Assert.Equal(new[] { "pl-1", "pl-2" }, locations.Select(l => l.Id));
            Location nearest = locations[0];
            Assert.Equal(39.9139, nearest.Coordinate.Latitude, 6);
            Assert.Equal(116.4103, nearest.Coordinate.Longitude, 6);
            Assert.True(nearest.BoundingBox.Contains(nearest.Coordinate));
            Address address = nearest.Address;
            Assert.Equal(new[] { "138", "Wangfujing Street", "Dongcheng", "Beijing", "100006" }, new[] { address.HouseNumber, address.Street, address.District, address.City, address.PostalCode });
            Assert.Equal(new[] { "China", "CHN", "Beijing", "BJ" }, new[] { address.Country, address.CountryCode, address.State, address.StateCode });
        }

        [Fact]
        public async Task MapTakesItsLimitsAndModesFromTheTileService()
        {
            Dispatcher ui = Deployment.Current.Dispatcher;
            var initialized = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            var modes = new List<string>();
            var zoomLevels = new List<double>();
            Map map = null;
            UIElement previousRoot = null;
            ui.Invoke(() =>
            {
                map = new Map { Width = 480, Height = 800 };
                map.MapInitialized += (s, e) => initialized.TrySetResult(true);
                map.ModeChanged += (s, e) => modes.Add(e.Value);
                map.ZoomLevelChanged += (s, e) => zoomLevels.Add(e.Value);
                // Set before the service has answered: kept and applied once the map is initialized.
                map.Center = new GeoCoordinate(31.2363, 121.4803);
                map.ZoomLevel = 18;
                Application app = Application.Current ?? new Application();
                previousRoot = app.RootVisual;
                app.RootVisual = new Grid { Children = { map } };
            });
            try
            {
                await initialized.Task.WaitAsync(TimeSpan.FromSeconds(20));
                Assert.True(ui.WaitForIdle(5000));
                ui.Invoke(() =>
                {
                    Assert.Equal(new[] { "normal.day", "hybrid.day", "satellite.day", "terrain.day" }, map.SupportedModes);
                    Assert.Equal("normal.day", map.Mode);
                    // 18 is a valid level, but the tile service goes no deeper than 17.
                    Assert.Equal(17, map.ZoomLevel);
                    Assert.Equal(31.2363, map.Center.Latitude, 4);
                    Assert.Equal(121.4803, map.Center.Longitude, 4);
                    Assert.Throws<ArgumentOutOfRangeException>(() => map.ZoomLevel = 19);
                    Assert.Throws<ArgumentException>(() => map.Mode = "night.day");
                    map.Mode = "hybrid.day";
                    map.ZoomLevel = 5;
                });
                Assert.True(ui.WaitForIdle(5000));
                Assert.Equal(new[] { "normal.day", "hybrid.day" }, modes);
                Assert.Equal(new double[] { 17, 5 }, zoomLevels);
            }
            finally
            {
                ui.Invoke(() =>
                {
                    Application.Current.RootVisual = previousRoot;
                    map.Dispose();
                });
            }
        }

        [Fact]
        public void DisposingTheMapTakesItsLayersOff()
        {
            Deployment.Current.Dispatcher.Invoke(() =>
            {
                var map = new Map();
                var root = (Panel)map.Content;
                int before = root.Children.Count;
                map.Layers.Add(new MapLayer());
                map.Dispose();
                Assert.Equal(before, root.Children.Count);
            });
        }

        [Fact]
        public void MapIconOnALayerStaysAtItsCoordinate()
        {
            var coordinate = new GeoCoordinate(30.2774, 120.1330);
            var layer = new MapLayer();
            var icon = new MapIcon { Width = 40, Height = 40, PositionOrigin = new Point(-20, -20), Source = new Uri("/Skins/Image/Common/MyPosition.png", UriKind.Relative) };
            layer.Children.Add(icon);
            icon.Coordinate = coordinate;
            layer.Opacity = 0.5;

            Assert.Same(coordinate, icon.Coordinate);
            Assert.Equal(new Point(-20, -20), icon.PositionOrigin);
            Assert.Equal(0.5, icon.Content.Opacity);
            // The icon sits at the coordinate's point of the map's unit square (Mercator).
            double latitude = coordinate.Latitude * Math.PI / 180;
            Assert.Equal((coordinate.Longitude + 180) / 360, Canvas.GetLeft(icon.Content), 9);
            Assert.Equal(0.5 - Math.Log(Math.Tan(Math.PI / 4 + latitude / 2)) / (2 * Math.PI), Canvas.GetTop(icon.Content), 9);
        }
    }
}
