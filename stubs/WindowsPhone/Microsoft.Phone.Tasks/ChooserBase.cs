// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Tasks.ChooserBase<T>: Show records the chooser and waits for the host's answer (see TaskHost).
using System;

namespace Microsoft.Phone.Tasks
{
    public abstract partial class ChooserBase<TTaskEventArgs> where TTaskEventArgs : TaskEventArgs, new()
    {
        public event EventHandler<TTaskEventArgs> Completed;

        public virtual void Show()
        {
            TaskHost.Record(this);
            TaskHost.Wait(answer =>
            {
                TTaskEventArgs result = answer as TTaskEventArgs;
                if (result == null)
                {
                    result = new TTaskEventArgs();
                    result.TaskResult = TaskResult.Cancel;
                }
                TaskHost.Post(() =>
                {
                    var h = Completed;
                    if (h != null) h(this, result);
                });
            });
        }
    }
}
