// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.UserData.Contacts (imported, no member used: the phone's contact store is empty here).
namespace Microsoft.Phone.UserData
{
    public sealed partial class Contacts
    {
        internal Contacts() { }
    }
}
