/*
 * Shortens counts for display. The value's text is parsed as an int, and only numbers above 1000
 * go through NumChange with one decimal place, so 1000 stays "1000" and 1500 becomes "1.5K".
 * Values that are not numbers pass through as their text, and null gives an empty string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace RelationshipDepict.Community.Converters
{
    public class IntToThousandConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string _value = "";
            if (value != null)
            {
                _value = value.ToString();
                int newVal = 0;
                if (int.TryParse(_value, out newVal))
                {
                    if (newVal > 1000)
                    {
                        _value = NumChange(newVal, 1);
                    }
                }
            }
            return _value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        public string NumChange(int Num, int Length)
        {
            try
            {
                List<Format> rms = new List<Format> {
            new Format {
                // The scale table runs from smallest to largest. Convert only sends numbers above
                // 1000 and an int tops out in the billions, so only K, M and G are ever used from
                // there.
                value = 1, symbol=""
            },
            new Format {
                value = 100, symbol="H"
            },
            new Format {
                value = 1000, symbol="K"
            },
            new Format {
                value = 1000000, symbol="M"
            },
            new Format {
                value = 1000000000, symbol="G"
            },
            new Format {
                value = 1000000000000, symbol="T"
            },
            new Format {
                value = 1000000000000000, symbol="P"
            },
            new Format {
                value = 1000000000000000000, symbol="E"
            }
            
        };

                int index = 0;
                index = rms.Count() - 1;
                // The loop walks down from the largest step and stops at the first one not above
                // Num. Index 0 is never tested, so anything under 100 falls through to the unit
                // step. For 123456 the loop passes E through M and stops at K.
                for (; index > 0; index--)
                {
                    if (Num >= rms[index].value)
                    {
                        break;
                    }
                }
                // Math.Round sends midpoints to the even digit, so 1250 gives 1.25 and rounds to
                // 1.2. ToString uses the thread's culture, not the converter's culture argument.
                double product = Math.Round((double)Num / rms[index].value, Length);
                return product.ToString() + rms[index].symbol;
            }
            catch (Exception err)
            {
                Console.WriteLine("数字转换异常：" + err.Message);
            }
            return null;
        }



        /// <summary>
        /// value is a double so the largest steps, beyond int range, still fit.
        /// </summary>
        public class Format
        {
            public double value { get; set; }

            public string symbol { get; set; }

        }
    }
}
