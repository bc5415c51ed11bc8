/*
 * Turns numeric text, including scientific notation, into plain decimal digits and leaves other
 * text unchanged.
 */
using System;
using System.Globalization;
using System.Linq;

namespace RelationshipDepict.Import
{
    public static class ScientificHelp
    {
        public static string ValueScientificNotationConvert(string value)
        {
            if (value == null)
            {
                return value;
            }

            decimal ss = default(decimal);
            // The test ignores case, and decimal.Parse accepts both "e" and "E", so "1.5e3"
            // becomes "1500". Group separators are not allowed here, so such text fails the parse
            // and comes back as it was.
            if (value.ToUpper().Contains("E"))
            {
                //指定转换规则，允许小数点，允许使用科学记数法，会把科学记数法数值转成decimal数据  
                NumberStyles style = NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent;
                try
                {
               
                    ss = decimal.Parse(value, style);

                }
                catch (Exception ex)
                {
                    // Values beyond decimal's range are rebuilt from the string instead.
                    if (ex is OverflowException)
                    {
                        return ValueScientificNotationConvert1(value);
                    }
                    return value;
                }
                
            }
            else if (!decimal.TryParse(value, out ss))
            {
                return value;
            }

            return ss.ToString();
        }

        public static string ValueScientificNotationConvert1(string value)
        {
            if (value == null)
            {
                return "";
            }
            string ret = string.Empty;

            // Splits only on an uppercase E. More than one E yields three or more parts, which
            // reach neither branch, so the result is an empty string.
            string[] param = value.Split('E');
            double tmp;

            bool bTmp = double.TryParse(param[0], out tmp);
            // Counts the digits after the point. For "1.23", that count is 2.
            int decimalIndex = param[0].IndexOf('.') == -1 ? 0 : param[0].Length - 1 - param[0].IndexOf('.');  //小数点后有几位
            int exp;
            bool ex = int.TryParse(param.ElementAtOrDefault(1), out exp);
            if (param.Length == 1)
            {
                if (bTmp)
                {
                    ret = tmp.ToString();
                }
            }

            if (param.Length == 2)
            {
                if (exp < 0 || (exp - decimalIndex) < 0)
                {
                    if (bTmp && ex)
                    {
                        // For a negative exponent, or one smaller than the digit count, the value
                        // is scaled as a double and read back as a decimal. For example, "1.234E1"
                        // gives 12.34.
                        ret = decimal.Parse((tmp * Math.Pow(10, exp)).ToString(), System.Globalization.NumberStyles.Float).ToString();
                    }
                }
                else if ((exp - decimalIndex) >= 0)
                {
                    // Otherwise the point is removed and zeros are added. For example, "1.23E5"
                    // gives "123" followed by "000", which is "123000".
                    ret = tmp.ToString().Replace(".", "") + new string('0', exp - decimalIndex);
                }
            }
            return ret;
        }
    }
}
