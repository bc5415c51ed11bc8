/*
 * Recognises and parses a statement sheet where each page has an account line, a header row
 * containing every name in FlowRule, data rows, and a blank row that ends the page. Check looks
 * for the account marker and the header within the first 100 rows. GetFlowData walks the rows once
 * and builds one table per page, with columns taken from the header. On a blank row it appends
 * account and name columns, whose defaults fill every row already added, then merges the page into
 * the result by column name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RelationshipDepict.Import
{
    /// <summary>
    /// 中信所规则
    /// </summary>
    public class CNCBExcelRule : BaseExcelRule, IExcelRule
    {
        /// <summary>
        /// Contains the full-width colon, so a label written with an ASCII colon does not match.
        /// </summary>
        private static string UserRule = "账户：";
        /// <summary>
        /// Each name is compared to whole cell values, so all of them must appear as exact cells in
        /// one row.
        /// </summary>
        private static List<string> FlowRule = new List<string>() { "交易日期", "交易时间", "发起方交易流水号", "交易码", "借贷标识", "现转标识", "交易金额", "账户余额", "通用对方客户账号", "对方账户名称", "对方行名称", "摘要" };
        /// <summary>
        /// 匹配是否是此行所模板格式数据
        /// </summary>
        public bool Check(System.Data.DataTable dataTable)
        {
            bool userMatch = false;
            bool flowMatch = false;

            // The account marker and the header may sit in different rows; true comes at the first
            // row where both have been seen, false once the rows run out before that.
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
            bool accountTaken = false;
            List<int> headerIndexes = new List<int>();
            foreach (System.Data.DataRow dr in dataTable.Rows)
            {
                //匹配表头
                if (FlowRule.All(T => dr.ItemArray.Contains(T)))
                {
                    // Only the first header of a page defines the columns; a repeated header row
                    // while columns exist is skipped, not added as data.
                    if (excelData.Columns.Count == 0)
                    {
                        // Positions of the non-empty header cells, e.g. header cells at 0, 2 and 3
                        // give [0,2,3], so data cells under blank header cells are dropped.
                        headerIndexes = Enumerable.Range(0, dr.ItemArray.Length).Where(hc => dr[hc].ToString() != "").ToList();
                        excelData.Columns.AddRange(dr.ItemArray.Where(T => T.ToString() != "").Select(T => new System.Data.DataColumn(T.ToString())).ToArray());
                    }
                }
                else if (dr.ItemArray.Any(T => T.ToString() != ""))//匹配数据
                {
                    // Before the header, the first row that splits into name and number is taken
                    // as the account line: after the full-width colon, the leading Chinese
                    // characters are the name and the rest is the account number.
                    if (excelData.Columns.Count == 0 && !accountTaken)
                    {
                        // If the cell has no full-width colon, IndexOf gives -1 and the whole text
                        // is parsed; e.g. "账户：某公司123" gives name "某公司" and account "123".
                        var rowAccount = dr[0].ToString().Substring(dr[0].ToString().IndexOf('：') + 1);
                        for (int i = 0; i < rowAccount.Length; i++)
                        {
                            // The first non-Chinese character splits name from number; if every
                            // character is Chinese, both stay empty.
                            if (!isChinese(rowAccount[i]))
                            {
                                account = rowAccount.Substring(i);
                                userName = rowAccount.Substring(0, i);
                                accountTaken = true;
                                break;
                            }
                        }
                    }
                    else if (excelData.Columns.Count > 0)
                    {
                        // Before the header, rows after the account line match neither branch and
                        // are dropped; here each value is read by its header position.
                        excelData.Rows.Add(headerIndexes.Select(hc => dr[hc]).ToArray());
                    }
                }
                else if (dr.ItemArray.All(T => T.ToString() == "") && excelData.Columns.Count > 0)
                {
                    // Adding the columns after the rows fills each existing row with these
                    // defaults, so the page's rows carry the account and name parsed for it.
                    excelData.Columns.Add(new System.Data.DataColumn("账号") { DefaultValue = account });
                    excelData.Columns.Add(new System.Data.DataColumn("账户名称") { DefaultValue = userName });
                    //按照分页合并
                    flowTable.Merge(excelData);
                    excelData = new System.Data.DataTable();
                    // Cleared so the next page parses its own account line.
                    accountTaken = false;
                }
            }
            // Flushes the last page when no blank row ends the sheet; after a trailing blank row
            // the table holds only these two columns and adds no rows.
            excelData.Columns.Add(new System.Data.DataColumn("账号") { DefaultValue = account });
            excelData.Columns.Add(new System.Data.DataColumn("账户名称") { DefaultValue = userName });
            flowTable.Merge(excelData);
            return flowTable;
        }

        private bool isChinese(char ch)
        {
            // The bounds are inclusive, so the first and last characters of the range are
            // treated as Chinese.
            if (ch >= 0x4E00 && ch <= 0x9FA5)
            {
                return true;
            }
            return false;

        }
    }
}
