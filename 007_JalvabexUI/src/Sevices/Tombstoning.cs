using System.Collections.Generic;
using Microsoft.Phone.Shell;

namespace JalvabexUI.Sevices
{
    /// <summary>
    /// Keeps view model and page state across deactivation, in PhoneApplicationService.State
    /// (an in-process table when no PhoneApplicationService is running). The same key reads back
    /// what was saved.
    /// </summary>
    public static class Tombstoning
    {
        private static readonly Dictionary<string, object> _localState = new Dictionary<string, object>();

        public static void Save(string key, object value)
        {
            var state = State;
            lock (state)
            {
                state[key] = value;
            }
        }

        /// <summary>
        /// The saved value, or defaultValue when nothing of type T is saved under the key.
        /// </summary>
        public static T Load<T>(string key, T defaultValue = default(T))
        {
            var state = State;
            lock (state)
            {
                object value;
                if (state.TryGetValue(key, out value))
                {
                    if (value is T)
                    {
                        return (T)value;
                    }
                    if (value == null && default(T) == null)
                    {
                        return default(T);
                    }
                }
            }
            return defaultValue;
        }

        private static IDictionary<string, object> State
        {
            get
            {
                var service = PhoneApplicationService.Current;
                return service != null ? service.State : _localState;
            }
        }
    }
}
