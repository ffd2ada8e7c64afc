// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Scheduler.ScheduledTask.
namespace Microsoft.Phone.Scheduler
{
    public abstract partial class ScheduledTask : ScheduledAction
    {
        protected ScheduledTask(string name) : base(name) { }

        public string Description { get; set; }
    }
}
