/*
 * Reads and records whether location access is allowed, stored under IsLocationEnabled in
 * persisted settings.
 */
using System.IO.IsolatedStorage;
using System.Windows;
using Languages;

namespace CyneRel.Helper
{
    public class SettingHelper
    {
        /// <summary>
        /// Prompts only while the stored flag is false or missing. OK stores true, so later calls
        /// return true silently; Cancel stores false, so the next call asks again.
        /// </summary>
        public static bool IsAllowAccessLocation(string tip)
        {
            bool retCode = true;

            if (!Utils.PersistData.GetValueOrDefault<bool>("IsLocationEnabled", false))
            {
                var ret = MessageBox.Show(tip, TalnenexLanguages.Tip, MessageBoxButton.OKCancel);
                if (MessageBoxResult.OK != ret)
                {
                    retCode = false;
                }
                Utils.PersistData.AddOrUpdateValueNeedMenuSave("IsLocationEnabled", retCode);
            }
            return retCode;
        }

        public static bool IsAllowAccessLocation()
        {
            return Utils.PersistData.GetValueOrDefault<bool>("IsLocationEnabled", false);
        }
    }
}
