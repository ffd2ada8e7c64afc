/*
 * Holds the coordinates given to a map page, plus a command that starts a `LocationService` and
 * broadcasts each reported position as a `GeoCoordinate` under the "CurrentLocation" message
 * token.
 */
using System.Device.Location;
using JalvabexUI.Command;
using JalvabexUI.Messaging;
using JalvabexUI.ViewModel;
using CyneRel.Service;

namespace CyneRel.ViewModel
{
    public class NokiaMapViewModel : ViewModelBase
    {
        private DelegateCommand currentLocationCommand; 
        public double Longtitude { get; set; }
        public double Latitude { get; set; }

        /// <summary>
        /// Passes null to the base constructor.
        /// </summary>
        public NokiaMapViewModel(double longitude,double latitude):base(null)
        {
            this.Longtitude = longitude;
            this.Latitude = latitude;
        }

        public DelegateCommand CurrentLocationCommand
        {
            get
            {
                // The command is built once and cached, but each execution creates and starts a
                // new `LocationService`.
                return this.currentLocationCommand ?? (this.currentLocationCommand = new DelegateCommand(() =>
                {
                    var local = new LocationService();
                    local.Start((latitude, longitude) =>
                    {
                        var CurrentLocation = new GeoCoordinate() {Latitude = System.Convert.ToDouble(latitude), Longitude = System.Convert.ToDouble(longitude)};
                        
                        Messenger.Default.Send(CurrentLocation, "CurrentLocation");
                    }, null);
                }));
            }
        }
    }
}
