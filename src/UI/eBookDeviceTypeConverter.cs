/*
 * Formats any bound value as its text followed by a comma, so 5 becomes "5," and null gives just
 * ","; converting back throws.
 */
using System;
using System.Windows.Data;
namespace Kindler.UI
{
    public class eBookDeviceTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
             => string.Format("{0},", value);

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            => throw new NotSupportedException();
    }
}
