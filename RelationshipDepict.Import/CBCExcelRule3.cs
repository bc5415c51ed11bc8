/*
 * Recognizes and parses a statement sheet made of blocks. Each block starts with a row of labelled
 * customer name, account, card and currency values. A fixed transaction header and data rows
 * follow it. Check looks for both markers in the first 100 rows, and GetAccountData copies the
 * first labelled account row into a one-row table. GetFlowData walks every row as a small state
 * machine, stamping each page's transactions with the account values read before them and merging
 * the pages into one table. GetTableHeaderIndex passes the merged column names to the base header
 * matcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RelationshipDepict.Import
{
    /// <summary>
    /// 农行所规则
    /// </summary>
    public class CBCExcelRule3 : BaseExcelRule, IExcelRule
    {
        /// <summary>
        /// Each pattern runs against a whole row joined with spaces, so \w* stops at the first
        /// space or punctuation and captures a single cell's value. For example, a row joined as
        /// "客户账号:6228 币别:人民币" gives 6228 for AccountRule. Only an ASCII colon after the label
        /// matches.
        /// </summary>
        private string AccountNameRule = "客户名称:(?<账户名称>\\w*)";
        private string AccountRule = "客户账号:(?<账号>\\w*)";
        private string NumberRule = "卡号:(?<卡号>\\w*)";
        private string CurrencyRule = "币别:(?<币种>\\w*)";
        /// <summary>
        /// In GetFlowData a row containing this text closes the current page, and a row containing
        /// SingleSpLinRule is never taken as a data row.
        /// </summary>
        private string MultipleSpLinRule = "根据查询条件";
        private string SingleSpLinRule = "客户名称";
        /// <summary>
        /// A row counts as the transaction header only when it has a cell exactly equal to each of
        /// these 15 labels. ItemArray.Contains compares whole cell values, so any extra text in a
        /// cell prevents a match.
        /// </summary>
        private List<string> FlowRules = new List<string>() { "交易日期", "交易时间", "明细号", "交易卡号", "摘要", "借方发生额", "贷方发生额", "账户余额", "交易机构名称", "对方账号", "对方户名", "对方行名", "柜员号", "交易流水号", "交易备注" };
        /// <summary>
        /// 匹配是否是此行所模板格式数据
        /// </summary>
        public bool Check(System.Data.DataTable dataTable)
        {
            bool accountMatch = false;
            bool flowMatch = false;

            // Only the first 100 rows are inspected. Each flag stays true once set, so the account
            // row and the header row may be different rows.
            for (int i = 0; i < 100; i++)
            {
                // Running out of rows means at least one marker is still missing, because a full
                // match already returned inside the loop.
                if (i >= dataTable.Rows.Count)
                    return false;
                var rowStr = string.Join(" ", dataTable.Rows[i].ItemArray);
                if (!accountMatch)
                    accountMatch = System.Text.RegularExpressions.Regex.IsMatch(rowStr, AccountNameRule) && System.Text.RegularExpressions.Regex.IsMatch(rowStr, AccountRule) && System.Text.RegularExpressions.Regex.IsMatch(rowStr, CurrencyRule);
                if (!flowMatch)
                {
                    flowMatch = FlowRules.All(T => dataTable.Rows[i].ItemArray.Contains(T));
                }
                if (accountMatch & flowMatch)
                {
                    return true;
                }
            }
            return accountMatch & flowMatch;
        }

        /// <summary>
        /// 获取账户数据
        /// </summary>
        /// <param name="dataTable"></param>
        /// <returns></returns>
        public override System.Data.DataTable GetAccountData(System.Data.DataTable dataTable)
        {
            List<string> flowColumns = new List<string>();
            System.Data.DataTable accountTable = new System.Data.DataTable();
            // Only the first matching row is used, and later account blocks are ignored. With no
            // matching row the returned table has no columns and no rows.
            foreach (System.Data.DataRow dr in dataTable.Rows)
            {
                var rowStr = string.Join(" ", dr.ItemArray);
                if (System.Text.RegularExpressions.Regex.IsMatch(rowStr, AccountNameRule) && System.Text.RegularExpressions.Regex.IsMatch(rowStr, AccountRule) && System.Text.RegularExpressions.Regex.IsMatch(rowStr, CurrencyRule))
                {
                    accountTable.Columns.Add("账户名称");
                    accountTable.Columns.Add("账号");
                    accountTable.Columns.Add("卡号");
                    accountTable.Columns.Add("币种");
                    var newrow = accountTable.NewRow();
                    newrow[0] = System.Text.RegularExpressions.Regex.Match(rowStr, AccountNameRule).Groups[1].Value;
                    newrow[1] = System.Text.RegularExpressions.Regex.Match(rowStr, AccountRule).Groups[1].Value;
                    // The card label is not required for a row to match. When it is absent, Match
                    // fails and Groups[1].Value is an empty string.
                    newrow[2] = System.Text.RegularExpressions.Regex.Match(rowStr, NumberRule).Groups[1].Value;
                    newrow[3] = System.Text.RegularExpressions.Regex.Match(rowStr, CurrencyRule).Groups[1].Value;
                    accountTable.Rows.Add(newrow);
                    break;
                }
            }
            return accountTable;
        }
        /// <summary>
        /// 获取流水数据
        /// </summary>
        /// <param name="dataTable"></param>
        /// <returns></returns>
        public override System.Data.DataTable GetFlowData(System.Data.DataTable dataTable)
        {
            List<string> flowColumns = new List<string>();
            System.Data.DataTable flowTable = new System.Data.DataTable();
            List<int> headerCells = new List<int>();
            System.Data.DataTable excelData = new System.Data.DataTable();
            // excelData holds the current page. It has 0 columns before an account row, 4
            // default-valued account columns after one, and more than 4 once the header is read.
            // The branches below test these counts, so the counts also fix which rows are accepted
            // in which order.
            foreach (System.Data.DataRow dr in dataTable.Rows)
            {
                var rowStr = string.Join(" ", dr.ItemArray);
                // An account row is read here only while the page table is still empty. A later
                // account row, seen after columns exist, falls through to the last branch instead.
                if (excelData.Columns.Count == 0 && System.Text.RegularExpressions.Regex.IsMatch(rowStr, AccountNameRule) && System.Text.RegularExpressions.Regex.IsMatch(rowStr, AccountRule) && System.Text.RegularExpressions.Regex.IsMatch(rowStr, CurrencyRule))
                {
                    excelData.Columns.Add(new System.Data.DataColumn("账户名称") { DefaultValue = System.Text.RegularExpressions.Regex.Match(rowStr, AccountNameRule).Groups[1].Value });
                    excelData.Columns.Add(new System.Data.DataColumn("账号") { DefaultValue = System.Text.RegularExpressions.Regex.Match(rowStr, AccountRule).Groups[1].Value });
                    excelData.Columns.Add(new System.Data.DataColumn("卡号") { DefaultValue = System.Text.RegularExpressions.Regex.Match(rowStr, NumberRule).Groups[1].Value });
                    excelData.Columns.Add(new System.Data.DataColumn("币种") { DefaultValue = System.Text.RegularExpressions.Regex.Match(rowStr, CurrencyRule).Groups[1].Value });
                }
                //匹配表头
                else if (FlowRules.All(T => dr.ItemArray.Contains(T)) && excelData.Columns.Count == 4)
                {
                    // Empty header cells are dropped; the positions of the named cells are kept
                    // so data cells map to the matching columns.
                    headerCells = Enumerable.Range(0, dr.ItemArray.Length).Where(i => dr.ItemArray[i].ToString() != "").ToList();
                    excelData.Columns.AddRange(dr.ItemArray.Where(T => T.ToString() != "").Select(T => new System.Data.DataColumn(T.ToString())).ToArray());
                }
                else if (dr.ItemArray.Any(T => T.ToString() != "") && excelData.Columns.Count > 4 && !System.Text.RegularExpressions.Regex.IsMatch(rowStr, MultipleSpLinRule) && !System.Text.RegularExpressions.Regex.IsMatch(rowStr, SingleSpLinRule)) //匹配数据
                {
                    // NewRow fills the four account columns with their DefaultValue, and the next
                    // line keeps those four values.
                    System.Data.DataRow newrow = excelData.NewRow();
                    // Keeps the four default account values and appends the sheet cells under
                    // named headers after them, trimmed to the column count; e.g. 4 account
                    // columns plus 15 headers give 19 values.
                    var cells = dr.ItemArray;
                    newrow.ItemArray = newrow.ItemArray.Take(4).Concat(headerCells.Where(i => i < cells.Length).Select(i => cells[i])).Take(excelData.Columns.Count).ToArray();
                    excelData.Rows.Add(newrow);
                }
                else if (System.Text.RegularExpressions.Regex.IsMatch(rowStr, MultipleSpLinRule) && excelData.Columns.Count > 0)
                {
                    //按照分页合并
                    flowTable.Merge(excelData);
                    // The reset table has no columns. The next account row therefore takes the
                    // first branch again, and data rows before that account row are not collected.
                    excelData = new System.Data.DataTable();
                }
                else if (System.Text.RegularExpressions.Regex.IsMatch(rowStr, SingleSpLinRule) && excelData.Columns.Count > 0 && System.Text.RegularExpressions.Regex.IsMatch(rowStr, AccountNameRule) && System.Text.RegularExpressions.Regex.IsMatch(rowStr, AccountRule) && System.Text.RegularExpressions.Regex.IsMatch(rowStr, CurrencyRule))
                {
                    //按照分页合并
                    flowTable.Merge(excelData);
                    // Merge matches columns by name and appends rows, so pages from different
                    // accounts land in one table, each carrying its own account values.
                    excelData = new System.Data.DataTable();
                    excelData.Columns.Add(new System.Data.DataColumn("账户名称") { DefaultValue = System.Text.RegularExpressions.Regex.Match(rowStr, AccountNameRule).Groups[1].Value });
                    excelData.Columns.Add(new System.Data.DataColumn("账号") { DefaultValue = System.Text.RegularExpressions.Regex.Match(rowStr, AccountRule).Groups[1].Value });
                    excelData.Columns.Add(new System.Data.DataColumn("卡号") { DefaultValue = System.Text.RegularExpressions.Regex.Match(rowStr, NumberRule).Groups[1].Value });
                    excelData.Columns.Add(new System.Data.DataColumn("币种") { DefaultValue = System.Text.RegularExpressions.Regex.Match(rowStr, CurrencyRule).Groups[1].Value });
                }
            }
            // The last page is merged here because no closing marker follows it. If no account row
            // was ever seen, excelData is empty and so is the result.
            flowTable.Merge(excelData);
            return flowTable;
        }

        public override bool GetTableHeaderIndex(TableHeaderExtractRule rule, System.Data.DataTable dataTable, ref TableHeaderIndex headerIndex, ref bool isFlowData)
        {
            // The whole sheet is parsed only to obtain column names, which include the four
            // account columns ahead of the sheet headers.
            System.Data.DataTable dt = GetFlowData(dataTable);
            List<string> headers = new List<string>();
            headers = new List<string>();
            foreach (var item in dt.Columns)
            {
                headers.Add(item.ToString());
            }
            // isFlowData takes the base matcher's result, so a sheet is marked as transaction data
            // exactly when its headers match the rule.
            isFlowData = GetTableHeaderIndex(rule, dataTable.TableName, headers, ref headerIndex);
            return isFlowData;
        }


    }
}
