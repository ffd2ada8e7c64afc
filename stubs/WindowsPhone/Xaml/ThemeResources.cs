// Part of the phone runtime stand-in (Silverlight for Windows Phone 7.1): the phone theme's resources
// that StaticResource finds when neither the page nor the application defines the key (the dark theme's
// values of the keys the parts use).
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace WindowsPhone.Xaml
{
    internal static class ThemeResources
    {
        static Dictionary<string, object> values;

        internal static bool TryGet(string key, out object value)
        {
            if (values == null)
                values = new Dictionary<string, object>
                {
                    { "PhoneFontFamilyNormal", new FontFamily("Segoe WP") },
                    { "PhoneFontSizeNormal", 20.0 },
                    { "PhoneForegroundBrush", new SolidColorBrush(Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF)) },
                };
            return values.TryGetValue(key, out value);
        }
    }
}
