// Stands in for the phone runtime (Windows Phone 7.1): Microsoft.Phone.Scheduler.ScheduledActionService: keeps the scheduled actions in memory (no agent runs).
using System;
using System.Collections.Generic;

namespace Microsoft.Phone.Scheduler
{
    public static partial class ScheduledActionService
    {
        private static readonly Dictionary<string, ScheduledAction> actions = new Dictionary<string, ScheduledAction>();

        public static void Add(ScheduledAction action)
        {
            if (action == null) throw new ArgumentNullException("action");
            if (action is PeriodicTask && string.IsNullOrEmpty(((PeriodicTask)action).Description))
                throw new ArgumentException("Description is required for a PeriodicTask.");
            if (action.ExpirationTime > DateTime.Now.AddDays(14).AddMinutes(1) && action.ExpirationTime != DateTime.MaxValue)
                throw new ArgumentOutOfRangeException("ExpirationTime");
            lock (actions)
            {
                if (actions.ContainsKey(action.Name))
                    throw new InvalidOperationException("BNS Error: The action is already added.");
                if (action.ExpirationTime == DateTime.MaxValue) action.ExpirationTime = DateTime.Now.AddDays(14);
                action.IsScheduled = true;
                action.IsEnabled = true;
                actions[action.Name] = action;
            }
        }

        public static ScheduledAction Find(string name)
        {
            lock (actions)
            {
                ScheduledAction a;
                return actions.TryGetValue(name, out a) ? a : null;
            }
        }

        public static void Remove(string name)
        {
            lock (actions)
            {
                if (!actions.Remove(name))
                    throw new InvalidOperationException("BNS Error: The action does not exist.");
            }
        }
    }
}
