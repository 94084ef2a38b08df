/*
 * Maps a bool binding source to a Visibility, where the converter parameter string picks both the
 * hidden state (Hidden keeps layout space, Collapsed frees it) and whether true means shown or
 * hidden; the conversion works one way only.
 */
using System;
using System.Windows;
using System.Windows.Data;
namespace Kindler.UI
{
    /// <summary>
    /// Кастомный конвертер для Binding'а
    /// завимисящего от флаги типа bool
    /// 
    /// Конвертирует выходное значение
    /// в заранее определенное:
    /// для Hidden, Collapsed основное знач.
    /// для HiddenWhenTrue, CollapsedWhenTrue обратки
    /// </summary>
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class BoolToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed bool or the cast throws, and a parameter that is not one
            // of the four strings throws ArgumentException; for example "HiddenWhenTrue" with true
            // gives Hidden.
            var @string = parameter as string;
            switch (@string)
            {
                case "Hidden"           : return (bool)value ? Visibility.Visible : Visibility.Hidden;
                case "HiddenWhenTrue"   : return (bool)value ? Visibility.Hidden  : Visibility.Visible;                
                case "Collapsed"        : return (bool)value ? Visibility.Visible : Visibility.Collapsed;
                case "CollapsedWhenTrue": return (bool)value ? Visibility.Collapsed : Visibility.Visible;                
                default: throw new ArgumentException();                
            }
        }

        /// <summary>
        /// Bindings that use this converter must be one-way, since writing back throws
        /// NotSupportedException.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
             => throw new NotSupportedException();
    }
}
