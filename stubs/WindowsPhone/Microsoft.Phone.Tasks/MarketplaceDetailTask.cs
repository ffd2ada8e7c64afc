// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Tasks.MarketplaceDetailTask: records what it was asked to show.
namespace Microsoft.Phone.Tasks
{
    public sealed partial class MarketplaceDetailTask
    {
        public MarketplaceContentType ContentType { get; set; } = MarketplaceContentType.Applications;
        public string ContentIdentifier { get; set; }

        public void Show() { TaskHost.Record(this); }

        public override string ToString() { return "MarketplaceDetailTask " + ContentType + " " + ContentIdentifier; }
    }
}
