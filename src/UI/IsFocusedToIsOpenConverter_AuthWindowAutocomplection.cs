/*
 * Decides whether an autocompletion popup is open from three bound values: it is closed while the
 * first value is unset or zero, and otherwise open when either of the two flags is true.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Kindler.UI
{
    public class IsFocusedToIsOpenConverter_AuthWindowAutocomplection : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The unset check comes first because casting DependencyProperty.UnsetValue to int
            // would throw.
            if (values[0] == DependencyProperty.UnsetValue) return false;
            if (((int)values[0]) == 0) return false;

            var LoginTextBox_isFocusedBooleanBinding         = (bool)values[1];
            var AccountAutocompletion_isMouseOverBooleanBind = (bool)values[2];

            return LoginTextBox_isFocusedBooleanBinding | AccountAutocompletion_isMouseOverBooleanBind;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
