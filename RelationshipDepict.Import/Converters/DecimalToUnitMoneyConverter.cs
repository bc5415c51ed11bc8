/*
 * WPF value converter that shortens decimal or double values for display into units of 万 or 亿,
 * rounded to two decimals. Other types pass through unchanged, and ConvertBack is an identity.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace RelationshipDepict.Import.Converters
{
    /// <summary>
    /// 数值转单位
    /// </summary>
    public class DecimalToUnitMoneyConverter : IValueConverter
    {
        /// <summary>
        /// 以万、亿为单位转换
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // A null value throws in GetType, which the catch turns into returning null.
                if (value.GetType() == typeof(decimal) || value.GetType() == typeof(double))
                {
                    // dynamic lets one code path call Math.Abs and Math.Round on either decimal or
                    // double through runtime overload selection.
                    dynamic money;
                    if (value.GetType() == typeof(decimal))
                    {
                        money = (decimal)value;
                    }
                    else
                    {
                        money = (double)value;
                    }
                    // The magnitude must be strictly above 10000. For example, 123456 gives
                    // 12.35万, -250000000 gives -2.5亿, and exactly 10000 stays a number.
                    if (Math.Abs(money) > 10000 && Math.Abs(money) < 100000000)
                    {
                        return Math.Round(money / 10000, 2) + "万";
                    }
                    else if (Math.Abs(money) >= 100000000)
                    {
                        return Math.Round(money / 100000000, 2) + "亿";
                    }
                    // Small values come back as the number itself, not as a string.
                    return money;
                }
                return value;
            }
            catch
            {
                return value;
            }
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unit strings are not parsed back into numbers.
            return value;
        }
    }
}
