/*
 * Merges a Visibility and an IsHide flag from a multi-binding into one Visibility. Missing or
 * mistyped values count as visible and not hidden.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// 图中对象的显示：Visibility 为 Visible 且未隐藏（IsHide 为假）时显示，否则收起
    /// </summary>
    public class DiagramItemHideToVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var visibility = values.Length > 0 && values[0] is Visibility v ? v : Visibility.Visible;
            // Only a boxed true hides; null or a non-bool second value leaves the item shown.
            var isHide = values.Length > 1 && values[1] is bool b && b;
            return visibility == Visibility.Visible && !isHide ? Visibility.Visible : Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // One-way only: writing back through the binding throws NotSupportedException.
            throw new NotSupportedException();
        }
    }
}
