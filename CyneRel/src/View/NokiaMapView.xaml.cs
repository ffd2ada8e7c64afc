/*
 * Map page that shows the user's position as an icon on its own layer, with a bar button that asks
 * for the current location and a menu item that toggles between hybrid and normal day modes. On
 * Loaded the bar is built, and on the first Loaded only the icon layer is added and the map is
 * centred on the view model's coordinates at zoom 10. Later position updates come through the
 * "CurrentLocation" message, registered on each navigation to the page and unregistered on back.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Nokia.Maps;
using System.Device.Location;
using CyneRel.Common;
using Languages;
using Microsoft.Phone.Shell;
using JalvabexUI.Messaging;

namespace CyneRel.View
{
    public partial class NokiaMapView : PhoneApplicationPage
    {
        /// <summary>
        /// Mode strings assigned to MapControl.Mode by the toggle menu item.
        /// </summary>
        const string HybirdMap = "hybrid.day";
        const string NomarlDayMap = "normal.day";

        public NokiaMapView()
        {
            InitializeComponent();
            this.Loaded += NokiaMapView_Loaded;

            MapControl.MapInitialized += MapControl_MapInitialized;
        }

        /// <summary>
        /// The toggle's text always names the action that the next tap will perform: it shows the
        /// close text while hybrid is on and the open text otherwise.
        /// </summary>
        void MapControl_MapInitialized(object sender, EventArgs e)
        {
            var appbar2 = new ApplicationBarMenuItem
                        {
                            Text = Languages.TalnenexLanguages.OpenMaphybrid,
                        };
            appbar2.Click += (sender1, e1) =>
            {
                if (MapControl.Mode != HybirdMap)
                {
                    MapControl.Mode = HybirdMap;
                    appbar2.Text = Languages.TalnenexLanguages.CloseMaphybrid;
                }
                else
                {
                    MapControl.Mode = NomarlDayMap;
                    appbar2.Text = Languages.TalnenexLanguages.OpenMaphybrid;
                }
            };
            this.ApplicationBar.MenuItems.Add(appbar2);
        }
        MapIcon locationIcon;
        /// <summary>
        /// Returns early when a bar already exists, so repeated Loaded events never add a second
        /// location button.
        /// </summary>
        private void InitAppbar()
        {
            if (this.ApplicationBar != null)
            {
                return;
            }

            this.ApplicationBar = new ApplicationBar();

            var appbar1 = new ApplicationBarIconButton(new Uri("/Skins/Image/Common/appbar_map_me.png", UriKind.Relative))
                        {
                            Text = TalnenexLanguages.MyLocation,
                        };
            appbar1.Click += (s, e) =>
            {
                Vm.CurrentLocationCommand.Execute(null);
            };
            this.ApplicationBar.Buttons.Add(appbar1);
        }

        void NokiaMapView_Loaded(object sender, RoutedEventArgs e)
        {
            InitAppbar();
            // locationIcon doubles as a flag, so the layer and icon are created only once per page
            // instance.
            if (locationIcon != null)
            {
                return;
            }
            var locationlayer = new MapLayer();
            MapControl.Layers.Add(locationlayer);
            locationIcon = new MapIcon
            {
                Width = 40,
                Height = 40,
                PositionOrigin = new Point(-20, -20),
                Source = new Uri("/Skins/Image/Common/MyPosition.png", UriKind.Relative),
            };
            locationlayer.Children.Add(locationIcon);
            locationIcon.Coordinate = new GeoCoordinate(Vm.Latitude, Vm.Longtitude);
            MapControl.Center = locationIcon.Coordinate;
            MapControl.ZoomLevel = 10;
        }

        /// <summary>
        /// No lazy creation here. The getter returns null unless DataContext is already a
        /// NokiaMapViewModel.
        /// </summary>
        public CyneRel.ViewModel.NokiaMapViewModel Vm
        {
            get
            {
                return DataContext as CyneRel.ViewModel.NokiaMapViewModel;
            }
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            // Updates that arrive before Loaded has created the icon are dropped. After that, each
            // update moves the icon and re-centres the map.
            Messenger.Default.Register<GeoCoordinate>(this, "CurrentLocation", new Action<GeoCoordinate>((p) =>
            {
                if (locationIcon != null)
                {
                    locationIcon.Coordinate = p;
                    MapControl.Center = locationIcon.Coordinate;
                }
            }));
            base.OnNavigatedTo(e);
        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            Messenger.Default.Unregister<GeoCoordinate>(this, "CurrentLocation");
            base.OnBackKeyPress(e);
        }
    }
}
