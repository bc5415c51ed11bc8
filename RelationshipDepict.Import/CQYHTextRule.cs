/*
 * Parses a pipe-delimited savings transaction listing into one table, with one section per
 * transaction header line. Check needs the bank title and a header line within the first 100 keys.
 * GetFlowData keeps the latest holder name, ID type, ID number, account and card number read from
 * info lines. Each section's rows get these through extra columns added after its first row;
 * sections are merged as each new header arrives and once more at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Data;

namespace RelationshipDepict.Import
{
    public class CQYHTextRule : BaseTextRule, ICsvRule
    {
        private static string title = "重庆银行储蓄交易明细";
        public static readonly string[] Separators = new string[] { "|" };
        static List<string> FlowRule = new List<string>()
        {
            "交易日期"            ,
            "交易码"            ,
        };
        /// <summary>
        /// Group 1 is the name, 2 the ID type and 3 an ID number of digits with an optional
        /// trailing X; rule2 gives the account, then the card number.
        /// </summary>
        static string rule1 = @"户名:(?<户名>\w*)证件类型:(?<证件类型>\w*)证件号码:(?<证件号码>\d*X?)";

        static string rule2 = @"账号:(?<账号>\d*)卡号:(?<卡号>\d*)";
        public bool Check(Dictionary<int, string> data)
        {
            var accountBool = false;
            var flowBool = false;
            for (int i = 0; i < 100; i++)
            {
                if (i >= data.Count)
                {
                    return false;
                }

                string rowdata;
                if (data.TryGetValue(i, out rowdata))
                {

                    if (!accountBool)
                    {
                        // The title is matched against the raw line with spaces included, while
                        // header terms are matched against the trimmed line.
                        accountBool = rowdata.Contains(title);
                    }

                    if (!flowBool)
                    {
                        flowBool = FlowRule.All(T => rowdata.Trim().Contains(T));

                    }
                    if (accountBool && flowBool)
                    {
                        return true;
                    }
                }

            }
            return accountBool && flowBool;
        }

        public override DataTable GetFlowData(Dictionary<int, string> data)
        {

            List<string> header;
            DataTable template = new DataTable();

            DataTable child = new DataTable();

            var childHeader = new List<string>();

            string bankAccount = string.Empty;
            string accountName = string.Empty;
            string cardNo = string.Empty;
            string codeType = string.Empty;
            string codeNo = string.Empty;
            foreach (var key in data)
            {


                header = key.Value.Split(Separators, StringSplitOptions.None).ToList();

                if (FlowRule.All(T => header.Select(K => K.Trim()).Contains(T)))
                {
                    if (child.Rows.Count > 0)
                    {
                        template.Merge(child);
                    }
                    child = new DataTable();
                    if (child.Columns.Count == 0)
                    {
                        var addRow = header.Where(T => T.ToString() != "").Select(T =>
                        {
                            return new DataColumn(T.ToString().Replace(" ", ""));
                        }).ToArray();
                        child.Columns.Add(new DataColumn("序号"));

                        child.Columns.AddRange(addRow);
                    }

                }
                else if (header.Any(T => T.ToString().Replace("-", "") != ""))
                {
                    // Cells are joined and all spaces removed, so labels and values split over
                    // padded cells form one string for the regexes.
                    var headerStr = string.Join(" ", header).Replace(" ", "");

                    if (Regex.IsMatch(headerStr, rule1))
                    {
                        var regexMatch = Regex.Match(headerStr, rule1);
                        accountName = regexMatch.Groups[1].Value;
                        codeType = regexMatch.Groups[2].Value;
                        codeNo = regexMatch.Groups[3].Value;
                   
                    }
                    else if (Regex.IsMatch(headerStr, rule2))
                    {

                        var regexMatch = Regex.Match(headerStr, rule2);
                        bankAccount = regexMatch.Groups[1].Value;
                        cardNo = regexMatch.Groups[2].Value;

                    }
                    // && binds before ||. A line of N fields splits into N+2 cells; a section has
                    // N+1 columns ("序号" plus N) before its six extra columns and N+7 after, hence
                    // +1 and -5.
                    if (child.Columns.Count > 0 && header.Count == child.Columns.Count + 1
                        || child.Columns.Contains("帐号") && header.Count == child.Columns.Count - 5)
                    {
                            // The empty leading cell is replaced by the line key for "序号" and the
                            // empty trailing cell is dropped; every matching line becomes its own
                            // row.
                            header[0] = key.Key.ToString();
                    
                            header.RemoveAt(header.Count - 1);

                            child.Rows.Add(header.ToArray());


                        // The extra columns are added once per section and take the values known
                        // at that moment as defaults for every later row of the section; 对手帐号
                        // stays empty.
                        if (!child.Columns.Contains("帐号"))
                        {
                            child.Columns.Add(new DataColumn("帐号") { DefaultValue = bankAccount });
                            child.Columns.Add(new DataColumn("卡号") { DefaultValue = cardNo });
                            child.Columns.Add(new DataColumn("帐户名称") { DefaultValue = accountName });
                            child.Columns.Add(new DataColumn("证据类型") { DefaultValue = codeType });
                            child.Columns.Add(new DataColumn("证件号码") { DefaultValue = codeNo });

                            child.Columns.Add(new DataColumn("对手帐号") { DefaultValue = "" });
                        }


                    }
                }
            }

            if (child.Rows.Count > 0)
            {
                template.Merge(child);
            }
            return template;
        }
    }
}
