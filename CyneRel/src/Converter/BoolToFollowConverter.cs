using System;
using System.Globalization;
using System.Windows.Data;
using Languages;

namespace CyneRel.Converter
{
    /// <summary>
    /// Whether the user is followed to the follow button's caption: unfollow when followed,
    /// follow otherwise.
    /// </summary>
    public class BoolToFollowConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool && (bool)value ? TalnenexLanguages.CancelFollow : TalnenexLanguages.AddFollow;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value as string == TalnenexLanguages.CancelFollow;
        }
    }
}
