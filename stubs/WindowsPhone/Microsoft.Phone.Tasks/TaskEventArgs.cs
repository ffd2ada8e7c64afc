// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Tasks.TaskEventArgs.
using System;

namespace Microsoft.Phone.Tasks
{
    public partial class TaskEventArgs : EventArgs
    {
        public TaskEventArgs() { }
        public TaskEventArgs(TaskResult taskResult) { TaskResult = taskResult; }

        public TaskResult TaskResult { get; set; }
        public Exception Error { get; set; }
    }
}
