using Miverio.IA.LogService.LogLocal;
using System;
using System.Windows.Data;

namespace Miverio.IA.Client.Controls.Attachment
{
    /// <summary>
    /// Compares the string forms of value and parameter, so radio-style bindings report true only
    /// for the option whose parameter text matches the bound value.
    /// </summary>
    public class StringToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                return parameter.ToString().Equals(value.ToString());
            }
            catch (Exception ex)
            {
                // A null value or parameter throws here and ends up logged, and the converter
                // returns false.
                LogLocalFactory.LogError("StringToBoolConverter的Convert异常：", ex);
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                string parameterValue = parameter.ToString();
                // Only the checked option writes back, as the bound property's own type (text,
                // number or enum name); an unchecked one leaves the value alone.
                if ((bool)value)
                {
                    return System.ComponentModel.TypeDescriptor.GetConverter(targetType).ConvertFromInvariantString(parameterValue);
                }

            }
            catch { }
            return Binding.DoNothing;
        }
    }

}
