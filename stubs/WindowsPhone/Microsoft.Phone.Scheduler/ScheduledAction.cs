// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Scheduler.ScheduledAction.
using System;

namespace Microsoft.Phone.Scheduler
{
    public abstract partial class ScheduledAction
    {
        protected ScheduledAction(string name)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentNullException("name");
            Name = name;
            BeginTime = DateTime.Now;
            ExpirationTime = DateTime.MaxValue;
        }

        public string Name { get; private set; }
        public DateTime BeginTime { get; set; }
        public DateTime ExpirationTime { get; set; }
        public bool IsScheduled { get; internal set; }
        public bool IsEnabled { get; internal set; }
    }
}
