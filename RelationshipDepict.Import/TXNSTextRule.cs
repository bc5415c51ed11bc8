/*
 * Recognizes a text export whose fields are separated by tab, '|' or ','. Check requires every
 * AccountRule and every FlowRule label within the first 100 lines. GetFlowData walks the lines in
 * dictionary order. A single-field line without digits sets the current heading, and a
 * single-field line with digits maps an account number to that heading. The first flow header
 * fixes the columns, and later rows whose first field is a mapped account become data rows
 * prefixed with the line key and the mapped heading.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;

namespace RelationshipDepict.Import
{
    public class TXNSTextRule : BaseTextRule, ICsvRule
    {
        /// <summary>
        /// Matched as plain substrings of the raw line, so '机构名称 ' must appear with its trailing
        /// space.
        /// </summary>
        static List<string> AccountRule = new List<string> { "户名", "账号", "开户日期", "开户金额", "开户机构", "机构名称 ", "有卡卡号" };

        /// <summary>
        /// Check matches these as substrings, but GetFlowData trims each field first and needs an
        /// exact field, so the spaced first label must be a whole field there.
        /// </summary>
        static List<string> FlowRule = new List<string> { "账      号", "明细笔次", "交易日期", "标志", "交易金额", "余额", "代理机构", "备注", "对方账号", "对方户名" };

        /// <summary>
        /// Separators are whole strings used with StringSplitOptions.None, so adjacent separators
        /// give empty fields.
        /// </summary>
        public static readonly string[] Separators = new string[] { "\t", "|", "," };
        public bool Check(Dictionary<Int32, string> data)
        {
            bool isUser = false;
            bool isFlow = false;

            for (Int32 i = 0; i < 100; i++)
            {
                if (i >= data.Count)
                    return false;
                string rowdata;

                if (data.TryGetValue(i, out rowdata))
                {
                    if (isUser.Equals(false))
                    {
                        isUser = AccountRule.All(T => rowdata.Contains(T));
                    }
                    if (isFlow.Equals(false))
                    {
                        isFlow = FlowRule.All(T => rowdata.Contains(T));
                    }
                    if (isUser && isFlow)
                        return true;
                }
            }
            return isUser && isFlow;
        }
        public override DataTable GetFlowData(Dictionary<Int32, string> data)
        {
            DataTable dtFlow = new DataTable();

            List<string> header = new List<string>();
            string heading = string.Empty;
            Dictionary<string, string> dictIndex = new Dictionary<string, string>();
            List<int> keep = new List<int>();
            foreach (var item in data)
            {
                header = item.Value.Split(Separators, StringSplitOptions.None).ToList();
                // Example: a line 'ABC' sets the heading, and a following line '123' records 123 →
                // ABC. A repeated number takes the latest heading.
                if (header.Count == 1 && !Regex.IsMatch(item.Value, @"\d+"))
                {
                    heading = item.Value;
                    continue;
                }
                // A single-field line with digits is an account number, mapped to the latest
                // heading; a repeated number takes the latest heading.
                if (header.Count == 1 && Regex.IsMatch(item.Value, @"\d+"))
                {
                    dictIndex[item.Value] = heading;
                    continue;
                }
                if (FlowRule.All(T => header.Select(K => K.Trim()).Contains(T)))
                {
                    if (dtFlow.Columns.Count == 0)
                    {
                        // Two leading names are added: the line key as the first column's name and
                        // 账户名称 as the second. Each data row later gets its key and heading in the
                        // same two places.
                        header.Insert(0, "账户名称");
                        header.Insert(0, item.Key.ToString());
                        // keep holds the indexes of the non-empty header fields, counted after the
                        // two inserts, so they line up with data rows that carry the same two
                        // leading values.
                        keep = Enumerable.Range(0, header.Count).Where(i => header[i].ToString() != "").ToList();
                        dtFlow.Columns.AddRange(header.Where(T => T.ToString() != "").Select(T => new DataColumn(T.ToString().Trim())).ToArray());
                    }
                    continue;
                }
                if (header.Any(T => T.ToString() != "") && dtFlow.Columns.Count > 0)
                {

                    try
                    {
                        // Rows whose first field is not a mapped account are skipped. Any
                        // exception from building or adding the row, such as more values than
                        // columns, is logged by the catch, and that line is skipped.
                        if (header.Count > 0 && dictIndex.ContainsKey(header[0].Trim()))
                        {
                            header = header.Select(T => T.Trim()).ToList();
                            header.Insert(0, dictIndex[header[0].Trim()]);
                            header.Insert(0, item.Key.ToString());
                            // Positions beyond the row's end are dropped, so a short row fills
                            // fewer columns and the rest keep their defaults.
                            header = keep.Where(i => i < header.Count).Select(i => header[i]).ToList();
                            dtFlow.Rows.Add(header.ToArray());
                        }
                    }
                    catch (Exception e)
                    {

                        Miverio.IA.Infrastructure.Core.LoggerHelper.ShowLocalError(e);
                    }

                }

            }
            return dtFlow;
        }
    }
}
