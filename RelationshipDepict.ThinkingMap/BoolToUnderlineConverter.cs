/*
 * Turns a bool binding into the underline decoration and back.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace RelationshipDepict.ThinkingMap
{
    /// <summary>
    /// true 转为下划线，其余为无装饰。
    /// </summary>
    public class BoolToUnderlineConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null result means no decoration; a value that is not a bool also gives null.
            return value is bool b && b ? TextDecorations.Underline : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any non-empty decoration collection reads back as true, whatever decoration it
            // holds.
            return value is TextDecorationCollection decorations && decorations.Count > 0;
        }
    }
}
