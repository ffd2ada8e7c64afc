// Stands in for the ad control library (Nokia.Ads.Silverlight) used by the app: the kind of ad asked for.
namespace Nokia.Ads.Silverlight
{
    public enum AdType
    {
        Banner = 0,
    }
}
