// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Shell.ApplicationBarMode.
namespace Microsoft.Phone.Shell
{
    public enum ApplicationBarMode
    {
        Default = 0,
        Minimized = 1,
    }
}
