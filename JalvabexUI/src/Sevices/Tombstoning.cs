using System.Collections.Generic;
using Microsoft.Phone.Shell;

namespace JalvabexUI.Sevices
{
    /// <summary>
    /// Keeps view model and page state across deactivation, in PhoneApplicationService.State.
    /// The same key reads back what was saved.
    /// </summary>
    public static class Tombstoning
    {
        public static void Save(string key, object value)
        {
            var state = PhoneApplicationService.Current.State;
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
            var state = PhoneApplicationService.Current.State;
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
    }
}
