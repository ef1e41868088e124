/*
 * Turns a ListView's ItemTapped event args into the tapped item for a binding; the conversion only
 * runs one way.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ZenlaDor.Converters
{
    /// <summary>
    /// Turns a ListView's ItemTapped event args into the tapped item.
    /// </summary>
    public class ItemTappedEventArgsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any other value type makes `as` give null, and `?.` then returns null rather than
            // throwing.
            var eventArgs = value as ItemTappedEventArgs;
            return eventArgs?.Item;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
