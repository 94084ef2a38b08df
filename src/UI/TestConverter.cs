/*
 * Pass-through converter: Convert returns the value unchanged. ConvertBack throws
 * NotSupportedException, so it supports one-way bindings only.
 */
using Kindler.Data;

using System;

using System.Windows;
using System.Windows.Data;


namespace Kindler.UI
{
    [ValueConversion(typeof(object), typeof(object))]
    public class TestConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
