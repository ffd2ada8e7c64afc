// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Tasks.MediaLocationType.
namespace Microsoft.Phone.Tasks
{
    public enum MediaLocationType
    {
        None = 0,
        Install = 1,
        Data = 2,
    }
}
