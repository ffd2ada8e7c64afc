// Stands in for the ad control library (Nokia.Ads.Silverlight) used by the app: the handler of AdControl.Updated.
namespace Nokia.Ads.Silverlight
{
    public delegate void AdUpdatedEventHandler(Result result);
}
