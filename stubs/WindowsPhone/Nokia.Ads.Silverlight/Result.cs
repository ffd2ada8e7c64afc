// Stands in for the ad control library (Nokia.Ads.Silverlight) used by the app: the outcome of an ad fetch.
namespace Nokia.Ads.Silverlight
{
    public enum Result
    {
        Success = 0,
        Failure = 1,
    }
}
