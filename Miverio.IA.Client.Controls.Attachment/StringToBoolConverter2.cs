/*
 * Links one selected FileInfoModel to per-item check states: Convert reports whether two models
 * share a FileID, and ConvertBack turns a checked item back into that model.
 */
using Miverio.IA.LogService.LogLocal;
using System;
using System.Windows.Data;

namespace Miverio.IA.Client.Controls.Attachment
{
    public class StringToBoolConverter2 : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                FileInfoModel valModel = value as FileInfoModel;
                FileInfoModel paraModel = parameter as FileInfoModel;
                if (paraModel == null || valModel == null)
                {
                    return false;
                }
                // Comparison is by FileID text; a null FileID throws, which the catch turns into
                // false.
                return paraModel.FileID.ToString().Equals(valModel.FileID.ToString());
            }
            catch { }
            return false;

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                FileInfoModel parameterValue = parameter as FileInfoModel;
                if ((bool)value)
                {
                    return parameterValue;
                }

            }
            catch { }
            // An unchecked item, or a value that is not a bool, writes null back.
            return null;
        }
    }
}
