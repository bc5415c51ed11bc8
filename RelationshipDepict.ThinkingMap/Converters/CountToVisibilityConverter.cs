/*
 * Shows an element only when a bound integer is greater than a threshold taken from the converter
 * parameter.
 */
using System;
using System.Windows;

namespace RelationshipDepict.ThinkingMap.Converters
{
    public class CountToVisibilityConverter : ConverterBase<CountToVisibilityConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int count = 0;
            if (parameter != null)
            {
                // A missing or unparsable parameter leaves count at 0. With parameter "2", value 3
                // gives Visible and value 2 gives Collapsed.
                int.TryParse(parameter.ToString(), out count);
            }
            return (int)value > count ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
