/*
 * Parses a space-separated statement that may hold several query sections. Check requires the
 * 兴业卡卡号 label and every FlowRule header on lines within the first 100. GetFlowData records
 * account-to-name pairs from query header lines and fixes columns from the first flow header. It
 * builds rows in a temporary table, which is merged into the result at each 查询日期: line and at the
 * end, so rows from all sections land in one table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;

namespace RelationshipDepict.Import
{
    public class XMXYTextRule : BaseTextRule, ICsvRule
    {
        static List<string> AccountRule = new List<string> { "兴业卡卡号" };

        /// <summary>
        /// Check matches these as substrings, but GetFlowData needs each one to equal a whole
        /// space-separated field.
        /// </summary>
        static List<string> FlowRule = new List<string> { "账号", "日期", "时间", "机构", "流水号", "借贷", "金额", "余额", "摘要说明", "对方帐号", "对方名称", "对方银行" };

        public static readonly string[] Separators = new string[] { " " };

        /// <summary>
        /// The space after the colon is part of the pattern, and \w* stops at the next space or
        /// punctuation.
        /// </summary>
        private string accountRule = @"帐号或客户号: (?<卡号>\w*)";
        private string accountNameRule = @"姓名: (?<账户名称>\w*)";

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
            DataTable dtTempFlow = new DataTable();
            Dictionary<string, string> accountInfo = new Dictionary<string, string>();

            foreach (var item in data)
            {
                try
                {
                    if (Regex.IsMatch(item.Value, accountRule) && Regex.IsMatch(item.Value, accountNameRule))
                    {
                        string account = Regex.Match(item.Value, accountRule).Groups[1].Value;
                        string accountName = Regex.Match(item.Value, accountNameRule).Groups[1].Value;
                        // Dictionary.Add throws on a repeated account. The catch below logs it,
                        // and the rest of that line is skipped.
                        accountInfo.Add(account, accountName);
                    }
                    List<string> header = item.Value.Split(Separators, StringSplitOptions.RemoveEmptyEntries).ToList();
                    if (FlowRule.All(T => header.Select(K => K.Trim()).Contains(T)))
                    {
                        if (dtTempFlow.Columns.Count == 0)
                        {
                            header.Insert(0, "账户名称");
                            header.Insert(0, "序号");
                            // 序号 and 账户名称 lead the columns. Each data row gets its line key and
                            // the account's name in those places.
                            dtTempFlow.Columns.AddRange(header.Where(T => T.ToString() != "").Select(T => new DataColumn(T.ToString().Trim())).ToArray());
                        }
                        continue;
                    }

                    if (header.Any(T => T.ToString() != ""))
                    {

                        // More than 12 fields means some text was split on its spaces. Fields 0 to
                        // 7 are kept as they are; after that, runs of fields without digits are
                        // joined and placed before the next field that has digits. Example: fields
                        // 'A', 'B', '123' after index 7 become 'AB', '123'.
                        if (header.Count > 12)
                        {
                            List<string> newHeader = new List<string> { };
                            string accountName = string.Empty;
                            for (int i = 0; i < header.Count; i++)
                            {
                                if (i <= 7)
                                {
                                    newHeader.Add(header[i]);
                                }
                                else if (!Regex.IsMatch(header[i], @"\d+"))
                                {
                                    accountName += header[i];
                                }
                                else if (Regex.IsMatch(header[i], @"\d+") && !string.IsNullOrEmpty(accountName))
                                {
                                    newHeader.Add(accountName);
                                    newHeader.Add(header[i]);
                                    accountName = string.Empty;
                                }
                                else
                                {
                                    newHeader.Add(header[i]);
                                }
                            }
                            if (!string.IsNullOrEmpty(accountName))
                            {
                                newHeader.Add(accountName);
                            }
                            header = newHeader;
                        }
                        if (dtTempFlow.Columns.Count > 0 && !header.Contains("查询日期:"))
                        {
                            // The first field is used as the account key, and an unknown account
                            // gets an empty name.
                            string accountName = accountInfo.ContainsKey(header[0]) ? accountInfo[header[0]] : "";
                            header.Insert(0, accountName);
                            header.Insert(0, item.Key.ToString());
                            dtTempFlow.Rows.Add(header.ToArray());
                        }
                        else if (header.Contains("查询日期:") && dtTempFlow.Columns.Count > 0)
                        {
                            // Merge appends this section's rows. The fresh empty table means the
                            // next section's flow header defines the columns again.
                            dtFlow.Merge(dtTempFlow);
                            dtTempFlow = new DataTable();
                        }

                    }
                }
                catch (Exception e)
                {
                    Miverio.IA.Infrastructure.Core.LoggerHelper.ShowLocalError(e);
                }
            }
            // The last section has no following 查询日期: line, so it is merged here.
            dtFlow.Merge(dtTempFlow);
            return dtFlow;
        }
    }
}
