// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Shell.IdleDetectionMode.
namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode
    {
        Enabled = 0,
        Disabled = 1,
    }
}
