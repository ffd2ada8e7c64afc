// Stands in for the ad control library (Nokia.Ads.Silverlight) used by the app: an ad control that fetches and shows no ad and never raises Updated (no revenue event).
using System.Windows.Controls;

namespace Nokia.Ads.Silverlight
{
    public partial class AdControl : Control
    {
        public string AppId { get; set; }
        public string AdSpaceId { get; set; }
        public string SecretAccessKey { get; set; }
        public bool AutoFetchAd { get; set; }
        public AdType AdType { get; set; }
        public AdSizeBanner AdSizeBanner { get; set; }

        public event AdUpdatedEventHandler Updated;
    }
}
