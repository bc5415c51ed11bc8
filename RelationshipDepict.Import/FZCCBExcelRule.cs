/*
 * Recognises and parses a statement sheet whose pages each hold an account cell, a header row with
 * every name in FlowRule, data rows, and a blank row that ends the page. Check scans up to 100
 * rows for a cell containing the account marker and for the header row. GetFlowData reads the rows
 * once. Before a page's header it takes the name and account from the row; after the header it
 * copies the cells under named header cells. At a blank row it appends account and name columns
 * and merges the page into the result by column name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RelationshipDepict.Import
{
    /// <summary>
    /// 福州建行所规则
    /// </summary>
    public class FZCCBExcelRule : BaseExcelRule, IExcelRule
    {
        /// <summary>
        /// Matched as a substring of any cell, so any cell that mentions this text counts.
        /// </summary>
        private static string UserRule = "账号";
        /// <summary>
        /// Each name must equal a cell value exactly within one row for that row to count as the
        /// header.
        /// </summary>
        private static List<string> FlowRule = new List<string>() { "活存帐户明细号", "事件发生日期", "借贷别", "交易金额", "凭证种类", "帐户余额", "摘要描述", "对方帐号", "对方户名", "对方行号" };
        /// <summary>
        /// 匹配是否是此行所模板格式数据
        /// </summary>
        public bool Check(System.Data.DataTable dataTable)
        {
            bool userMatch = false;
            bool flowMatch = false;

            // A sheet shorter than the scan returns false once the rows run out, unless both
            // markers were seen by then.
            for (int i = 0; i < 100; i++)
            {
                if (i >= dataTable.Rows.Count)
                    return false;
                if (!userMatch)
                {
                    userMatch = dataTable.Rows[i].ItemArray.Any(T => T.ToString().Contains(UserRule));
                }
                if (!flowMatch)
                {
                    flowMatch = FlowRule.All(T => dataTable.Rows[i].ItemArray.Contains(T));
                }
                if (userMatch & flowMatch)
                {
                    return true;
                }
            }
            return userMatch & flowMatch;
        }
        /// <summary>
        /// 获取流水数据
        /// </summary>
        /// <param name="dataTable"></param>
        /// <returns></returns>
        public override System.Data.DataTable GetFlowData(System.Data.DataTable dataTable)
        {
            System.Data.DataTable flowTable = new System.Data.DataTable();
            System.Data.DataTable excelData = new System.Data.DataTable();
            List<string> flowColumns = new List<string>();
            string account = string.Empty;
            string userName = string.Empty;
            List<int> headerIndexes = new List<int>();
            foreach (System.Data.DataRow dr in dataTable.Rows)
            {
                //匹配表头
                if (FlowRule.All(T => dr.ItemArray.Contains(T)))
                {
                    if (excelData.Columns.Count == 0)
                    {
                        // Keeps the positions of non-empty header cells so each data row is
                        // reduced to the values under named headers.
                        headerIndexes = Enumerable.Range(0, dr.ItemArray.Length).Where(hc => dr[hc].ToString() != "").ToList();
                        excelData.Columns.AddRange(dr.ItemArray.Where(T => T.ToString() != "").Select(T => new System.Data.DataColumn(T.ToString())).ToArray());
                    }
                }
                else if (dr.ItemArray.Any(T => T.ToString() != ""))//匹配数据
                {
                    // Every non-empty row before the header is parsed, so the last such row sets
                    // the name and account; the table must have a cell 3 or the indexing throws.
                    if (excelData.Columns.Count == 0)
                    {
                        // Before the header, cell 3 of the first non-empty row holds the name and
                        // account separated by spaces; the account token's first two characters
                        // are a label and are dropped. Fewer than two tokens, or a token shorter
                        // than two characters, throws.
                        var strs = dr[3].ToString().Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                        userName = strs[0];
                        account = strs[1].Substring(2);
                    }
                    else if (excelData.Columns.Count > 0)
                    {
                        // Values are taken by header position, so the new row has exactly as many
                        // values as there are columns.
                        excelData.Rows.Add(headerIndexes.Select(hc => dr[hc]).ToArray());
                    }
                }
                else if (dr.ItemArray.All(T => T.ToString() == "") && excelData.Columns.Count > 0)
                {
                    // Columns added after rows exist fill each of those rows with the default, so
                    // every row of this page gets the current name and account.
                    excelData.Columns.Add(new System.Data.DataColumn("账号") { DefaultValue = account });
                    excelData.Columns.Add(new System.Data.DataColumn("账户名称") { DefaultValue = userName });
                    //按照分页合并
                    flowTable.Merge(excelData);
                    // The name and account are kept, so the next page reuses them until its own
                    // rows before the header replace them.
                    excelData = new System.Data.DataTable();
                }
            }
            // Flushes a last page not followed by a blank row; after a trailing blank row this
            // merges an empty table carrying just these two columns.
            excelData.Columns.Add(new System.Data.DataColumn("账号") { DefaultValue = account });
            excelData.Columns.Add(new System.Data.DataColumn("账户名称") { DefaultValue = userName });
            flowTable.Merge(excelData);
            return flowTable;
        }

        private bool isChinese(char ch)
        {
            if (ch > 0x4E00 && ch < 0x9FA5)
            {
                return true;
            }
            return false;
        }
    }
}
