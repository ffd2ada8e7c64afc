// Stands in for the ad control library (Nokia.Ads.Silverlight) used by the app: the banner size asked for.
namespace Nokia.Ads.Silverlight
{
    public enum AdSizeBanner
    {
        Nokia320x50 = 0,
    }
}
