// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Tasks.BingMapsTask: records the place it was asked to show.
using System.Device.Location;

namespace Microsoft.Phone.Tasks
{
    public sealed partial class BingMapsTask
    {
        public GeoCoordinate Center { get; set; }
        public string SearchTerm { get; set; }
        public double ZoomLevel { get; set; }

        public void Show() { TaskHost.Record(this); }

        public override string ToString() { return "BingMapsTask Center=" + Center + " SearchTerm=" + SearchTerm + " ZoomLevel=" + ZoomLevel; }
    }
}
