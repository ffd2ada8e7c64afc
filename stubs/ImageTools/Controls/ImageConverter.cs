// Stands in for ImageTools' ImageConverter: binds an AnimatedImage's Source to an ExtendedImage, a Uri or a path.
using System;
using System.Globalization;
using System.Windows.Data;

namespace ImageTools.Controls
{
    public class ImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is ExtendedImage)
                return value;
            Uri uri = value as Uri;
            string path = value as string;
            if (uri == null && !string.IsNullOrEmpty(path))
                uri = new Uri(path, UriKind.RelativeOrAbsolute);
            return uri == null ? null : new ExtendedImage { UriSource = uri };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
