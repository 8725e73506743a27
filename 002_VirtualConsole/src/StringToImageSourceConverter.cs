using System;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Globalization;

namespace Virtual_Console
{
    // Converter 를  구현 할 대상 임 StringToImageSourceConverter 
    public class StringToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a string throws on this cast.
            var fileName = (string)value;

            // A null or empty name yields null, so the bound image shows nothing.
            if (!string.IsNullOrEmpty(fileName))
            {
                return new BitmapImage(new Uri(fileName, UriKind.Relative));
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var imageSource = value as BitmapImage;

            // The relative name Convert was given, or null when there is no image.
            return imageSource == null ? null : imageSource.UriSource.OriginalString;
        }
    }
}
