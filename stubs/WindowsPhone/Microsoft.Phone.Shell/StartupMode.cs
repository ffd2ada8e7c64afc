// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Shell.StartupMode.
namespace Microsoft.Phone.Shell
{
    public enum StartupMode
    {
        Launch = 0,
        Activate = 1,
    }
}
