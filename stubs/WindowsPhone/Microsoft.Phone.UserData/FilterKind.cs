// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.UserData.FilterKind, what a contact search filters by.
namespace Microsoft.Phone.UserData
{
    public enum FilterKind
    {
        None
    }
}
