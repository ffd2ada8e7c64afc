using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CyneRel.Converter
{
    /// <summary>
    /// Whether the user is followed to the follow button's style: the skin's S_Btn_UnFollow when
    /// followed, S_Btn_Follow otherwise.
    /// </summary>
    public class IsFollowToStyleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string key = value is bool && (bool)value ? "S_Btn_UnFollow" : "S_Btn_Follow";
            return Application.Current.Resources[key] as Style;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null && value == Application.Current.Resources["S_Btn_UnFollow"];
        }
    }
}
