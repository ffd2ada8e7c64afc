using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CyneRel.Converter
{
    /// <summary>
    /// Collapsed for null or an empty string, otherwise Visible.
    /// </summary>
    public class NullToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null || value as string == "" ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
