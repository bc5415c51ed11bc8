/*
 * Collapses an element when its bound value is null or its text is empty or whitespace, and shows
 * it otherwise. It implements IValueConverter directly rather than through ConverterBase, so XAML
 * must create it as an ordinary object, not use it as a markup extension.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace RelationshipDepict.ThinkingMap.Converters
{
    /// <summary>
    /// 隐藏转换器
    /// </summary>
    public class ContentVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return Visibility.Collapsed;
            }
            else
            {
                // The test uses ToString, so any object whose text is blank, such as "  ", is
                // treated like null.
                if (string.IsNullOrEmpty(value.ToString()) || string.IsNullOrWhiteSpace(value.ToString()))
                {
                    return Visibility.Collapsed;
                }
                
            }

            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Conversion goes one way only: binding a Visibility back throws.
            throw new NotImplementedException();
        }
    }
}
