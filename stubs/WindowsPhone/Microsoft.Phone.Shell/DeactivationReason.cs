// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Shell.DeactivationReason.
namespace Microsoft.Phone.Shell
{
    public enum DeactivationReason
    {
        ApplicationAction = 0,
        PowerSavingModeOn = 1,
        ResourcesUnavailable = 2,
        UserAction = 3,
    }
}
