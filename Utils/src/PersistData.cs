using System;
using System.IO.IsolatedStorage;

namespace Utils
{
    /// <summary>
    /// The app's settings store over IsolatedStorageSettings.ApplicationSettings. AddOrUpdateValue
    /// saves at once; AddOrUpdateValueNeedMenuSave only sets the value, and a later Save writes it.
    /// </summary>
    public static class PersistData
    {
        private static IsolatedStorageSettings Settings
        {
            get { return IsolatedStorageSettings.ApplicationSettings; }
        }

        public static T GetValueOrDefault<T>(string key, T defaultValue)
        {
            T value;
            if (Settings.TryGetValue<T>(key, out value))
            {
                return value;
            }
            return defaultValue;
        }

        public static void AddOrUpdateValue(string key, object value)
        {
            Settings[key] = value;
            Settings.Save();
        }

        public static void AddOrUpdateValueNeedMenuSave(string key, object value)
        {
            // The value stays in memory only. It is written when Save, AddOrUpdateValue, RemoveKey
            // or Clear runs later, because each of those saves the whole store.
            Settings[key] = value;
        }

        public static bool IsExist(string key)
        {
            return Settings.Contains(key);
        }

        public static void RemoveKey(string key)
        {
            Settings.Remove(key);
            Settings.Save();
        }

        public static void Save()
        {
            Settings.Save();
        }

        public static void Clear()
        {
            // This also drops values from AddOrUpdateValueNeedMenuSave that were never saved, then
            // saves the empty store.
            Settings.Clear();
            Settings.Save();
        }
    }
}
