// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Scheduler.PeriodicTask.
namespace Microsoft.Phone.Scheduler
{
    public sealed partial class PeriodicTask : ScheduledTask
    {
        public PeriodicTask(string name) : base(name) { }
    }
}
