// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Tasks.MarketplaceContentType.
namespace Microsoft.Phone.Tasks
{
    public enum MarketplaceContentType
    {
        Applications = 1,
        Music = 2,
    }
}
