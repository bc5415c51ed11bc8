using System;
using System.Globalization;
using System.Windows.Data;

namespace Miverio.IA.Client.Controls.Converter
{
    /// <summary>
    /// Shows a date as "yyyy-MM-dd HH:mm:ss"; a null date shows as an empty string.
    /// Text that does not parse as a date is passed through unchanged.
    /// </summary>
    public class DateTimeNullToStringEmptyConverter : IValueConverter
    {
        public string Format { get; set; } = "yyyy-MM-dd HH:mm:ss";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return string.Empty;
            }
            DateTime time;
            if (value is DateTime)
            {
                time = (DateTime)value;
            }
            else if (!DateTime.TryParse(value.ToString(), out time))
            {
                return value.ToString();
            }
            return time.ToString(parameter as string ?? Format);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DateTime time;
            if (value != null && DateTime.TryParse(value.ToString(), out time))
            {
                return time;
            }
            return null;
        }
    }
}
