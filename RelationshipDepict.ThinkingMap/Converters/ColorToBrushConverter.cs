/*
 * Turns a bound Color into a new SolidColorBrush, using the single shared instance that
 * ConverterBase hands to XAML.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace RelationshipDepict.ThinkingMap.Converters
{
    class ColorToBrushConverter : ConverterBase<ColorToBrushConverter>
    {
       
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Color)
            {
                Color color = (Color)value;
                return new SolidColorBrush(color);
            }

            // A value that is not a Color, including null, leaves the target property as it is.
            return Binding.DoNothing;
        }
    }
}
