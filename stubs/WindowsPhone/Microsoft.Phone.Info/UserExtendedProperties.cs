// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Info.UserExtendedProperties (no user id on this device).
namespace Microsoft.Phone.Info
{
    public static partial class UserExtendedProperties
    {
        public static object GetValue(string propertyName)
        {
            object value;
            TryGetValue(propertyName, out value);
            return value;
        }

        public static bool TryGetValue(string propertyName, out object propertyValue)
        {
            propertyValue = null;
            return false;
        }
    }
}
