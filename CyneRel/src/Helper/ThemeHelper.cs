/*
 * Switches the app between skins by swapping the merged resource dictionary, storing the chosen
 * skin Uri under "GlobalTheme" and reloading the visible page. SetGlobleTheme runs the sequence:
 * it loads the dictionary, stores the Uri, then colors the root frame from GetCurrentTheme.
 * GetCurrentTheme reads that stored Uri back, so the store must come before the background step.
 * Night mode saves the current skin under "PreSelectTheme" before switching, and day mode restores
 * from that key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Phone.Controls;
using CyneRel.Common;
using Utils;

namespace CyneRel.Helper
{
    public class ThemeHelper
    {
        /// <summary>
        /// Root-frame background brushes, one per ThemeType, picked by GetCurrentThemeBg; they are
        /// shared static instances, so every call hands out the same brush object.
        /// </summary>
        public static SolidColorBrush BG_AdvancedDark = new SolidColorBrush(Color.FromArgb(255, 244, 244, 244));
        public static SolidColorBrush BG_Dark = new SolidColorBrush(Color.FromArgb(255, 15, 31, 38));
        public static SolidColorBrush BG_Light = new SolidColorBrush(Colors.White);
        public static SolidColorBrush BG_SystemDark = new SolidColorBrush(Color.FromArgb(255, 0, 0, 0));
        public static SolidColorBrush BG_SkyBlue = new SolidColorBrush(Color.FromArgb(255, 244, 244, 244));
        public static SolidColorBrush BG_Pink = new SolidColorBrush(Color.FromArgb(255, 244, 244, 244));
        public static SolidColorBrush BG_GrassGreen = new SolidColorBrush(Color.FromArgb(255, 244, 244, 244));
        public static SolidColorBrush BG_Coffee = new SolidColorBrush(Color.FromArgb(255, 244, 244, 244));
        /// <summary>
        /// Maps the stored skin Uri to a ThemeType by substring tests in a fixed order, and the
        /// first match wins; "SystemDark.xaml" fails the earlier tests and yields SystemDark, while
        /// an unknown name or no stored value yields AdvancedDark.
        /// </summary>
        public static ThemeType GetCurrentTheme()
        {
            Uri globalTheme = PersistData.GetValueOrDefault("GlobalTheme", new Uri("/CyneRel;component/Skins/Resource/AdvancedDark.xaml", UriKind.RelativeOrAbsolute));
            if (globalTheme.ToString().Contains("LightTheme"))
                return ThemeType.Light;
            else if (globalTheme.ToString().Contains("DarkTheme"))
                return ThemeType.Dark;
            else if (globalTheme.ToString().Contains("AdvancedDark"))
                return ThemeType.AdvancedDark;
            else if (globalTheme.ToString().Contains("SystemDark"))
                return ThemeType.SystemDark;
            //新皮肤
            else if (globalTheme.ToString().Contains("SkyBlue"))
                return ThemeType.SkyBlue;
            else if (globalTheme.ToString().Contains("Pink"))
                return ThemeType.Pink;
            else if (globalTheme.ToString().Contains("GrassGreen"))
                return ThemeType.GrassGreen;
            else if (globalTheme.ToString().Contains("Coffee"))
                return ThemeType.Coffee;
            else return ThemeType.AdvancedDark;
        }
        /// <summary>
        /// A ThemeType outside the listed cases falls to the AdvancedDark brush, which is also the
        /// starting value.
        /// </summary>
        public static SolidColorBrush GetCurrentThemeBg( ThemeType type)
        {
            SolidColorBrush color = ThemeHelper.BG_AdvancedDark;
            switch (type)
            {
                case ThemeType.AdvancedDark:
                    color = ThemeHelper.BG_AdvancedDark;
                    
                    break;
                case ThemeType.Dark:
                    color = ThemeHelper.BG_Dark;
                    
                    break;
                case ThemeType.Light:
                    color = ThemeHelper.BG_Light;
                    
                    break;
                case ThemeType.SystemDark:
                    color = ThemeHelper.BG_SystemDark;
                    
                    break;
                case ThemeType.SkyBlue:
                    color = ThemeHelper.BG_SkyBlue;
                    
                    break;
                case ThemeType.Pink:
                    color = ThemeHelper.BG_Pink;
                    
                    break;
                case ThemeType.GrassGreen:
                    color = ThemeHelper.BG_GrassGreen;
                    
                    break;
                case ThemeType.Coffee:
                    color = ThemeHelper.BG_Coffee;
                    
                    break;
                default:
                    color = ThemeHelper.BG_AdvancedDark;
                    break;
            }
            return color;
        }

        /// <summary>
        /// Reloads the shown page by giving the frame a changed Uri with a trailing counter:
        /// "/Page.xaml?count=3" becomes "/Page.xaml?count=4", "/Page.xaml" becomes
        /// "/Page.xaml?count=0", and "/Page.xaml?id=abc" becomes "/Page.xaml?id=abc&amp;count=0"
        /// because TryParse fails and leaves j at 0.
        /// </summary>
        public static void RefreshCurrentSource()
        {
            string currentSource = (Application.Current.RootVisual as Frame).CurrentSource.ToString();
            int i = currentSource.LastIndexOf("=");
            int j = 0;
            // The text after the last '=' is taken as the counter only when it parses as an int.
            if (i > 0 && int.TryParse(currentSource.Substring(i + 1, currentSource.Length - i - 1), out j))
            {
                j = j + 1;
                // Keeps everything up to and including the last '=', so only the number after it
                // is replaced.
                currentSource = currentSource.Substring(0, i + 1);
                (Application.Current.RootVisual as Frame).Source = new Uri(currentSource + j, UriKind.Relative);
            }
            else
            {
                (Application.Current.RootVisual as Frame).Source = new Uri(string.Format(
                    "{0}{1}count={2}", currentSource, currentSource.Contains("?") ? "&" : "?", j), UriKind.Relative);
            }
        }

        /// <summary>
        /// Stores the skin in force now under "PreSelectTheme" so ChangeToDaytimeMode can return to
        /// it, then applies the SystemDark skin.
        /// </summary>
        public static void ChangeToNightMode()
        {
            Uri globalTheme = PersistData.GetValueOrDefault<Uri>(
                "GlobalTheme", new Uri("/CyneRel;component/Skins/Resource/AdvancedDark.xaml", UriKind.RelativeOrAbsolute));
            Utils.PersistData.AddOrUpdateValueNeedMenuSave("PreSelectTheme", globalTheme);

            SetGlobleTheme(new Uri("/CyneRel;component/Skins/Resource/SystemDark.xaml", UriKind.Relative));
        }

        /// <summary>
        /// Restores the skin saved by ChangeToNightMode, or AdvancedDark if none was ever saved.
        /// </summary>
        public static void ChangeToDaytimeMode()
        {
            Uri uri = PersistData.GetValueOrDefault<Uri>("PreSelectTheme",new Uri("/CyneRel;component/Skins/Resource/AdvancedDark.xaml", UriKind.RelativeOrAbsolute));
            SetGlobleTheme(uri);
        }

        public static void SetGlobleTheme(Uri selectThemeUri)
        {
            LoadApplicationResource(selectThemeUri);

            //保存全局主题
            PersistData.AddOrUpdateValueNeedMenuSave("GlobalTheme", selectThemeUri);

            SetFrameBackground();

            // Runs after the new dictionary is merged, so S_OldTime and S_NewTime are looked up in
            // the newly loaded skin.
            ResourceConstants.Reset();
            ResourceConstants.oldColor = Application.Current.Resources["S_OldTime"] as SolidColorBrush;
            ResourceConstants.newColor = Application.Current.Resources["S_NewTime"] as SolidColorBrush;
        }

        private static void LoadApplicationResource(Uri url)
        {
            // Clearing removes every merged dictionary, so after this call the skin file is the
            // only merged dictionary.
            Application.Current.Resources.MergedDictionaries.Clear();
            var dict = new ResourceDictionary();
            dict.Source = url;
            Application.Current.Resources.MergedDictionaries.Add(dict);
            GlobalSending.Instance.ReloadTheme();
            // Navigation happens after the swap, so the page it loads finds the new skin's
            // resources.
            RefreshCurrentSource();
            PhoneApplicationFrame frame = Application.Current.RootVisual as PhoneApplicationFrame;
            // Emptying the back stack leaves no page built under the old skin reachable by going
            // back.
            while (frame.BackStack.Any())
            {
                frame.RemoveBackEntry();
            }
        }

        /// <summary>
        /// Failures here are logged rather than thrown, so a theme switch still completes its
        /// remaining steps when the background cannot be set.
        /// </summary>
        private static void SetFrameBackground()
        {
            try
            {
                PhoneApplicationFrame rootframe = Application.Current.RootVisual as PhoneApplicationFrame;
                if (rootframe == null)
                    return;
                ThemeType type = GetCurrentTheme();
                rootframe.Background = GetCurrentThemeBg(type);

            }
            catch (Exception ex)
            {
                Logger.Fatal("set color of rootframe:" + ex.Message);
                Logger.Fatal(ex.StackTrace);
            }
        }        
    }
}
