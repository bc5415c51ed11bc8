/*
 * Turns loosely formatted date and time text from imported records into DateTime values, and
 * returns DateTime.MinValue when nothing fits. ConverDateTime reads one combined string. It tries
 * culture parsing and every pairing of the two format tables, then falls back to a leading
 * yyyyMMdd read as midnight. ConverCallTime reads separate date and time fields. It tries the
 * tables in both roles, then general parsing, and last reads one field as a Unix timestamp through
 * GetTime or GetDate. Both public methods swallow every exception.
 */
using System;
using System.Text.RegularExpressions;

namespace RelationshipDepict.Import
{
    public static class TradeTimeConverter
    {
        /// <summary>
        /// DefineDateTime walks these in order and the first pattern that fits wins; ConverCallTime
        /// passes the whole array to TryParseExact.
        /// </summary>
        private static string[] dateFomarts = new[]
        {
            "yyyyMMdd",
            "yyyyMMd",
            "MM/dd/yyyy",
            "MM-dd-yyyy",
            "yyyy/MM/dd",
            "yyyy-MM-dd",
            "yyyy.MM.dd",
            "yyyy年MM月dd日",
            "yyyy年M月d日",
            "yyyy年MM月d日",
            "yyyy年M月dd日",
            "yyyy-M-d",
            "yyyy.M.d",
            "yyyy/M/d"
        };

        /// <summary>
        /// Includes compact digit forms such as HHmmss, so a five-digit time padded by
        /// ConverCallTime, such as 93015 to 093015, reads as 09:30:15.
        /// </summary>
        private static string[] timeFomarts = new[]
        {
            "dd-HH",
            "HHmm",
            "HH:mm:ss",
            "HH:mm",
            "HHmmss",
            "HH.mm.ss",
            "-HH.mm.ss.ffffff",
            "HH.mm",
            "H:m:s",
            "H:m",
            "H.mm",
            "HH.m",
            "HH时mm分ss秒",
            "HH时mm分",
            "AM HH:mm",
            "AM HH:mm:ss",
            "PM HH:mm",
            "PM HH:mm:ss"
        };

        public static DateTime ConverDateTime(string sDateTime)
        {
            DateTime piDateTime = DateTime.MinValue;

            try
            {
                DateTime dt;

                if (DefineDateTime(sDateTime, out dt))
                {
                    return dt;
                }
                //没定义到的时间格式
                if (Regex.IsMatch(sDateTime, @"^(2\d{3}((0[1-9])|[10-12]))((0[1-9])|[10-31])"))
                {
                    return ConverDateTime(sDateTime.Substring(0, 8) + " 00:00:00");
                }
            }
            catch
            { }

            return piDateTime;
        }

        private static bool DefineDateTime(string value, out DateTime dateTime)
        {
            // Culture parsing runs first. Only if it fails are the 14 date patterns crossed with
            // the 18 time patterns, each pair tried with a space and joined directly: up to 504
            // exact attempts.
            if (DateTime.TryParse(value, out dateTime))
            {
                return true;
            }
            else
            {
                //Year为“年”格式的特殊处理。。。
                foreach (var dateFomart in dateFomarts)
                {
                    foreach (var timeFomart in timeFomarts)
                    {
                        string dateFomartSp = dateFomart + " " + timeFomart;
                        if (DateTime.TryParseExact(value, dateFomartSp, null, System.Globalization.DateTimeStyles.AllowInnerWhite, out dateTime))
                        {
                            return true;
                        }

                        string dateFomartAp = dateFomart + timeFomart;
                        if (DateTime.TryParseExact(value, dateFomartAp, null, System.Globalization.DateTimeStyles.AllowInnerWhite, out dateTime))
                        {
                            return true;
                        }
                    }
                }

                dateTime = DateTime.MinValue;
                return false;
            }
        }

        private static string GetTime(string timestamp)
        {
            System.DateTime dtStart = System.TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            long lTime = 0;
            // Appending seven zeros turns seconds into 100-nanosecond ticks, and four zeros does
            // the same for milliseconds. For example, 1500000000 becomes 15000000000000000 ticks,
            // 1.5 billion seconds after the local epoch. Any other length leaves zero ticks, which
            // gives the epoch itself, and non-digit text throws from long.Parse.
            if (timestamp.Length == 9)
            {
                lTime = long.Parse(0.ToString() + timestamp + "0000000");
            }
            if (timestamp.Length == 10)
            {
                lTime = long.Parse(timestamp + "0000000");
            }
            else if (timestamp.Length == 13)
            {
                lTime = long.Parse(timestamp + "0000");
            }

            TimeSpan toNow = new TimeSpan(lTime);
            DateTime dt = dtStart.Add(toNow);

            return dt.ToString("HH:mm:ss");
        }

        /// <summary>
        /// Reads a Unix timestamp the same way as GetTime and returns only the local date as
        /// "yyyy-MM-dd".
        /// </summary>
        private static string GetDate(string timestamp)
        {
            System.DateTime dtStart = System.TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1));
            long lTime = 0;
            if (timestamp.Length == 9 || timestamp.Length == 10)
            {
                lTime = long.Parse(timestamp + "0000000");
            }
            else if (timestamp.Length == 13)
            {
                lTime = long.Parse(timestamp + "0000");
            }

            return dtStart.Add(new TimeSpan(lTime)).ToString("yyyy-MM-dd");
        }


        /// <summary>
        /// //把手机上的日期和时间转换为常用格式
        /// </summary>
        public static DateTime ConverCallTime(string sDate, string sTime)
        {
            DateTime piDateTime = DateTime.MinValue;

            try
            {
                // A five-character field whose first digit is above 5 gets a leading zero, so
                // 93015 becomes 093015 and fits HHmmss. A non-digit first character makes
                // int.Parse throw into the catch.
                if (sDate.Length == 5 && int.Parse(sDate.Substring(0, 1)) > 5)
                {
                    sDate = sDate.PadLeft(6, '0');
                }
                if (sTime.Length == 5 && int.Parse(sTime.Substring(0, 1)) > 5)
                {
                    sTime = sTime.PadLeft(6, '0');
                }


                DateTime dt1 = DateTime.MinValue;
                DateTime dt2 = DateTime.MinValue;

                //如果DATE和TIME时间格式重合并不相等的时候优先使用DATE的时间格式（  MM/dd/yyyy    12-03-2017）
                if (DateTime.TryParseExact(sDate, dateFomarts, null, System.Globalization.DateTimeStyles.AllowInnerWhite, out dt1) && DateTime.TryParseExact(sTime, timeFomarts, null, System.Globalization.DateTimeStyles.AllowInnerWhite, out dt2))
                {
                    piDateTime = DateTime.Parse(string.Format("{0} {1}", dt1.ToString("yyyy-MM-dd"), dt2.ToString("HH:mm:ss")));
                }
                else if (DateTime.TryParseExact(sDate, timeFomarts, null, System.Globalization.DateTimeStyles.AllowInnerWhite, out dt2) && DateTime.TryParseExact(sTime, dateFomarts, null, System.Globalization.DateTimeStyles.AllowInnerWhite, out dt1))
                {
                    piDateTime = DateTime.Parse(string.Format("{0} {1}", dt1.ToString("yyyy-MM-dd"), dt2.ToString("HH:mm:ss")));
                }
                else if (DateTime.TryParse(sDate, out dt1) && DateTime.TryParse(sTime, out dt2))
                {
                    string sDateTime = dt1.ToString();
                    if (dt1.TimeOfDay == TimeSpan.FromHours(0) && dt2.TimeOfDay != TimeSpan.FromHours(0))
                    {
                        sDateTime = string.Format("{0} {1}", dt1.ToString("yyyy-MM-dd"), dt2.ToString("HH:mm:ss"));
                    }
                    else if (dt1.TimeOfDay != TimeSpan.FromHours(0) && dt2.TimeOfDay == TimeSpan.FromHours(0))
                    {
                        sDateTime = string.Format("{0} {1}", dt2.ToString("yyyy-MM-dd"), dt1.ToString("HH:mm:ss"));
                    }
                    // else 2者都是0或电话号码并且都为0是不处理
                    piDateTime = DateTime.Parse(sDateTime);
                }
                else if (DateTime.TryParse(sDate, out dt1) && !DateTime.TryParse(sTime, out dt2))
                {
                    piDateTime = dt1;
                }
                else if (!DateTime.TryParse(sDate, out dt1) && DateTime.TryParse(sTime, out dt2))
                {
                    piDateTime = dt2;
                }
                else if (DateTime.TryParseExact(sDate, dateFomarts, null, System.Globalization.DateTimeStyles.AllowInnerWhite, out dt1))
                {
                    piDateTime = DateTime.Parse(string.Format("{0} {1}", dt1.ToString("yyyy-MM-dd"), GetTime(sTime)));
                }
                else if (DateTime.TryParseExact(sTime, timeFomarts, null, System.Globalization.DateTimeStyles.AllowInnerWhite, out dt1))
                {
                    piDateTime = DateTime.Parse(string.Format("{0} {1}", GetDate(sDate), dt1.ToString("HH:mm:ss")));
                }
            }
            catch
            { }

            return piDateTime;
        }

    }
}
