/*
 * Recognises a transaction sheet by an account line and a header row, and turns its blocks into
 * one table tagged with the account. Check needs a first cell containing four account words and a
 * row holding every flow header cell. GetFlowData reads account number and name from text rows
 * before each block's header, copies rows after it, and at each fully blank row adds the account
 * as two columns and merges the block into the result.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;

namespace RelationshipDepict.Import
{
    public class XiAnHXExecelRule : BaseExcelRule, IExcelRule
    {
        /// <summary>
        /// Unlike FlowRule, these words are searched as substrings of a row's first cell, so all
        /// four must share that one cell.
        /// </summary>
        private static List<string> UserRule = new List<string>() { "账号", "日期", "卡号", "账户名称" };
        private static List<string> FlowRule = new List<string>() { "过账日期", "业务类型", "借贷标志", "币种", "发生额", "凭证号", "余额", "摘要", "对方账号(或商户编号)", "对方户名(或商户名称)", "对方银行", "交易机构", "子账户序号", "操作员" };

        /// <summary>
        /// \w* takes the word characters after the full-width colon up to the first other
        /// character, e.g. 账户名称：ABC 账号：123 gives ABC and 123; the value may be empty.
        /// </summary>
        private string AccountNameRule = "账户名称：(?<户名>\\w*)";
        private string AccountRule = "账号：(?<户名>\\w*)";

        public bool Check(DataTable dataTable)
        {
            bool hasUser = false;
            bool hasFlow = false;
            for (int i = 0; i < 100; ++i)
            {
                if (i >= dataTable.Rows.Count)
                {
                    return false;
                }
                else if (!dataTable.Rows[i].ItemArray.All(a => a.ToString() == ""))
                {

                    // Blank rows are skipped but still count toward the 100 scanned.
                    if (!hasUser)
                    {
                        hasUser = UserRule.All(T => dataTable.Rows[i].ItemArray[0].ToString().Contains(T));
                    }

                    if (!hasFlow)
                    {
                        hasFlow = FlowRule.All(T => dataTable.Rows[i].ItemArray.Contains(T));
                    }

                    if (hasUser && hasFlow)
                    {
                        return true;
                    }
                }
            }
            return (hasUser && hasFlow);
        }

        public override DataTable GetFlowData(DataTable dataTable)
        {
            DataTable result = new DataTable();
            DataTable temp = new DataTable();


            string account = string.Empty;
            string name = string.Empty;

            List<int> headerIndexes = new List<int>();
            foreach (DataRow dr in dataTable.Rows)
            {
                // Joining with spaces means a label and its value must share a cell: a space after
                // a label cell ends \w* with an empty value.
                string rows = string.Join(" ", dr.ItemArray);
                if (FlowRule.All(T => dr.ItemArray.Contains(T)))
                {
                    if (temp.Columns.Count == 0)
                    {
                        headerIndexes = Enumerable.Range(0, dr.ItemArray.Length).Where(hc => dr[hc].ToString() != "").ToList();
                        temp.Columns.AddRange(dr.ItemArray.Where(T => T.ToString() != "").Select(T => new DataColumn(T.ToString())).ToArray());
                    }
                }
                else if (dr.ItemArray.Any(T => T.ToString() != ""))
                {
                    if (temp.Columns.Count == 0)
                    {
                        // Account rows are read only before a block's header, and both patterns
                        // must match the same row; otherwise earlier values stay and carry into
                        // later blocks.
                        if (Regex.IsMatch(rows, AccountNameRule) && Regex.IsMatch(rows, AccountRule))
                        {
                            name = Regex.Match(rows, AccountNameRule).Groups["户名"].Value;
                            account = Regex.Match(rows, AccountRule).Groups["户名"].Value;
                        }
                    }
                    else if (temp.Columns.Count > 0)
                    {
                        // Rows take the cells under the named header cells; other cells are
                        // dropped.
                        temp.Rows.Add(headerIndexes.Select(hc => dr[hc]).ToArray());
                    }
                }
                else if (dr.ItemArray.All(T => T.ToString() == "") && temp.Columns.Count > 0)
                {
                    // A blank row closes a block once a header exists; each new column's
                    // DefaultValue fills every row already in temp with the current account and
                    // name.
                    temp.Columns.Add(new DataColumn("账号") { DefaultValue = account });
                    temp.Columns.Add(new DataColumn("账户名称") { DefaultValue = name });
                    result.Merge(temp);

                    // The next block starts without columns, so its account row and header are
                    // read afresh.
                    temp = new DataTable();
                }

            }
            // The final block is merged the same way when the sheet does not end with a blank row.
            temp.Columns.Add(new DataColumn("账号") { DefaultValue = account });
            temp.Columns.Add(new DataColumn("账户名称") { DefaultValue = name });
            result.Merge(temp);

            return result;
        }
    }
}
