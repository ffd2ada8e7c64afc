// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Tasks.TaskResult.
namespace Microsoft.Phone.Tasks
{
    public enum TaskResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
    }
}
