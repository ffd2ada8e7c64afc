// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Tasks.PhotoResult (a host or test builds one to complete a photo chooser).
using System.IO;

namespace Microsoft.Phone.Tasks
{
    public partial class PhotoResult : TaskEventArgs
    {
        public PhotoResult() { }
        public PhotoResult(TaskResult taskResult) : base(taskResult) { }

        public Stream ChosenPhoto { get; set; }
        public string OriginalFileName { get; set; }
    }
}
