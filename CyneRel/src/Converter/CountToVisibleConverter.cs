using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CyneRel.Converter
{
    /// <summary>
    /// A count to Visible when above zero, otherwise Collapsed.
    /// </summary>
    public class CountToVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is int && (int)value > 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
