/*
 * Reads a third statement layout in which the account holder and number appear as free text above
 * a single header row. Check wants, within the first 100 rows, one row whose cells together
 * contain each user label and one row holding every flow header exactly. GetFlowData takes the
 * name and number from the text before the header and copies later nonblank rows by the labelled
 * header positions. Finally it appends both values as columns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;

namespace RelationshipDepict.Import
{
    public class HBNSExcelRule : BaseExcelRule, IExcelRule
    {
        private static List<string> UserRule = new List<string> { "户名", "账号", "查询行行名", "查询员代码" };

        private static List<string> FlowRule = new List<string> { "交易日期", "交易金额", "余额", "交易行", "柜员号", "传票号", "对方账号", "对方账户名称", "对方开户行名称", "交易来源", "附言" };

        public bool Check(DataTable dataTable)
        {
            var flag = false;
            var needcol = false;
            for (var i = 0; i < 100; i++)
            {
                if (i >= dataTable.Rows.Count)
                {
                    return false;
                }

                if (!flag)
                {
                    flag = UserRule.All(T =>
                    {
                        // FirstOrDefault returns null only when no cell's text contains the label.
                        return dataTable.Rows[i].ItemArray.FirstOrDefault(k => { return k.ToString().Contains(T); }) != null;
                    });
                }

                if (!needcol)
                {
                    needcol = FlowRule.All(T =>
                    {
                        return dataTable.Rows[i].ItemArray.Contains(T);
                    });
                }

                if (flag && needcol)
                {
                    return true;
                }
            }

            return flag && needcol;
        }

        public override DataTable GetFlowData(DataTable dataTable)
        {

            var result = new DataTable();
            var account = string.Empty;
            var accountName = string.Empty;
            var colIndexes = new List<int>();
            foreach (DataRow dr in dataTable.Rows)
            {
                if (FlowRule.All(T => dr.ItemArray.Contains(T)))
                {
                    if (result.Columns.Count == 0)
                    {
                        // These are the positions of the nonblank header cells; each data row is
                        // cut down to the cells at these positions.
                        colIndexes = Enumerable.Range(0, dr.ItemArray.Length).Where(i => dr.ItemArray[i].ToString() != "").ToList();
                        result.Columns.AddRange(dr.ItemArray.Where(T => T.ToString() != "").Select(T => new DataColumn(T.ToString())).ToArray());
                    }
                }
                else if (dr.ItemArray.Any(T => T.ToString() != ""))
                {
                    if (result.Columns.Count == 0)
                    {
                        // Cells are joined with spaces so that labels in separate cells are
                        // searched as one line. The labels use full-width colons, and \w* stops at
                        // the first space or punctuation mark. A later matching row before the
                        // header overwrites earlier values.
                        var val = string.Join(" ", dr.ItemArray);
                        if (Regex.IsMatch(val, "户名：(?<户名>\\w*)") &&
                            Regex.IsMatch(val, "账号：(?<账号>\\w*)"))
                        {
                            accountName = Regex.Match(val, "户名：(?<户名>\\w*)").Groups[1].Value;
                            // Group 1 is the only capture group in each pattern, whatever its
                            // name.
                            account = Regex.Match(val, "账号：(?<户名>\\w*)").Groups[1].Value;
                        }
                    }
                    else if (result.Columns.Count > 0)
                    {
                        result.Rows.Add(colIndexes.Select(i => dr.ItemArray[i]).ToArray());
                    }
                }
            }
            // These columns are added after all rows, so the default fills every row already
            // present. If no header was found, the result holds just these two columns and no
            // rows.
            result.Columns.Add(new DataColumn("账号") { DefaultValue = account });
            result.Columns.Add(new DataColumn("账户名称") { DefaultValue = accountName });
            return result;

        }
    }
}
