/*
 * One-way binding converter that turns a collection of quote keys into the matching Quote objects
 * from the archive. Keys are looked up in order, and the result list is presized to the key count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;

using Kindler.Data;

namespace Kindler.UI
{
    [ValueConversion(typeof(System.Collections.ObjectModel.ObservableCollection<string>), typeof(System.Collections.ObjectModel.ObservableCollection<Quote>))]
    public class ReferencesToQuotesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var keyCollection = value as System.Collections.ObjectModel.ObservableCollection<string>;

            var quotesData = Archive.Data.QuotesData;

            var result = new List<Quote>(keyCollection.Count);

            foreach (var key in keyCollection)
            {
                // Keys missing from the archive are skipped rather than failing. For example, keys
                // a, x and b with no quote under x give the quotes for a and b, in that order.
                if (quotesData.ContainsKey(key))
                {
                    result.Add(quotesData[key]);
                }
            }

            return result;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
