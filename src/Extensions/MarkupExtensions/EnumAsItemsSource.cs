/*
 * XAML markup extension that returns every value of the enum type given to its constructor, for
 * example as a list's items source.
 */
using System;
using System.Windows.Markup;

namespace Kindler.Extensions.MarkupExtensions
{
    public sealed class EnumAsItemsSource : MarkupExtension
    {
        #region field
        readonly Type _Type;
        #endregion field
        public EnumAsItemsSource(Type type) { _Type = type; }
        #region overriden ProvideValue()
        /// <summary>
        /// Enum.GetValues throws ArgumentException if the stored type is not an enum.
        /// </summary>
        public override Object ProvideValue(IServiceProvider serviceProvider) =>
            Enum.GetValues(_Type);
        #endregion overriden ProvideValue()
    }
}
