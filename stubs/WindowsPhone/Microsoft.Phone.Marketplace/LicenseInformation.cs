// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Marketplace.LicenseInformation: answers unpaid (trial), as the store stand-in must.
namespace Microsoft.Phone.Marketplace
{
    public sealed partial class LicenseInformation
    {
        public bool IsTrial() { return true; }
    }
}
