using System;
using System.Windows.Data;
using System.Windows.Controls;

namespace Kindler
{
    public static class ItemsControlExtensions
    {
        /// <summary>
        /// Replaces the filter on the default view of ItemsSource and refreshes it so the filter
        /// applies at once. Views that cannot filter throw InvalidOperationException.
        /// </summary>
        public static void RefilterView(this ItemsControl @this, Predicate<object> compareLogic)
        {
            var defaultView = CollectionViewSource.GetDefaultView(@this.ItemsSource);
            if (defaultView.CanFilter)
            {
                defaultView.Filter = compareLogic;
            }
            else throw new InvalidOperationException("Filtering not supported...");
            defaultView.Refresh();
        }
    }
}
