/*
 * Parses a transaction export where labelled rows give the account, the name and the opening
 * institution, and fixed-label header rows start each page of transactions. Check looks for the
 * account label and the header in the first 100 rows. GetFlowData collects data rows under the
 * header. At each blank row, and again at the end, it adds account, name and institution columns
 * whose defaults fill every row of that page, then merges the page into one result table.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RelationshipDepict.Import
{
    public class CMBCExcelRule : BaseExcelRule, IExcelRule
    {
        /// <summary>
        /// This label is matched as a substring of any cell, unlike the header labels, which must
        /// equal whole cells.
        /// </summary>
        private static string UserRule = "客户账号";
        private static string BankFlag = "开户机构";
        private static List<string> FlowRule = new List<string>() { "摘要信息", "交易时间", "交易金额", "账户余额", "交易渠道", "对方账号", "对方户名", "对方银行" };
        /// <summary>
        /// 匹配是否是此行所模板格式数据
        /// </summary>
        public bool Check(System.Data.DataTable dataTable)
        {
            bool userMatch = false;
            bool flowMatch = false;

            // At most 100 rows are scanned. The flags stay set, so the two markers may sit on
            // different rows, and running out of rows returns false.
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
            string bank = string.Empty;
            List<int> headerIndexes = new List<int>();
            foreach (System.Data.DataRow dr in dataTable.Rows)
            {
                //匹配表头
                if (FlowRule.All(T => dr.ItemArray.Contains(T)))
                {
                    // A repeated header on the same page is skipped, so the first header's columns
                    // and cell positions stay in use.
                    if (excelData.Columns.Count == 0)
                    {
                        headerIndexes = Enumerable.Range(0, dr.ItemArray.Length).Where(hc => dr[hc].ToString() != "").ToList();
                        excelData.Columns.AddRange(dr.ItemArray.Where(T => T.ToString() != "").Select(T => new System.Data.DataColumn(T.ToString())).ToArray());
                    }
                }
                else if (dr.ItemArray.Any(T => T.ToString() != ""))//匹配数据
                {
                    if (dr.ItemArray.Any(T => T.ToString().Contains(UserRule)))
                    {
                        // Full-width colons are normalised so IndexOf can find them. Without a
                        // colon, IndexOf returns -1 and Substring(0) keeps the whole cell; for
                        // example, "label：value" becomes "label:value" and yields "value".
                        // userName takes the text from cell 0 and account takes the text from cell
                        // 1.
                        var accountStr = dr.ItemArray[0].ToString().Replace("：", ":");
                        var userStr = dr.ItemArray[1].ToString().Replace("：", ":");
                        userName = accountStr.Substring(accountStr.IndexOf(":") + 1);
                        account = userStr.Substring(userStr.IndexOf(":") + 1);
                        // continue keeps these info rows, and the institution row below, out of
                        // the transaction data.
                        continue;
                    }
                    if (dr.ItemArray.Any(T => T.ToString().Contains(BankFlag)))
                    {
                        var bankStr = dr.ItemArray.FirstOrDefault(T => T.ToString().Contains(BankFlag)).ToString().Replace("：", ":");
                        bank = bankStr.Substring(bankStr.IndexOf(":") + 1);
                        continue;
                    }
                    if (excelData.Columns.Count > 0)
                    {
                        // Data rows are ignored until a header has defined the columns; only the
                        // cells under the named header cells are kept.
                        excelData.Rows.Add(headerIndexes.Select(hc => dr[hc]).ToArray());
                    }
                }
                else if (dr.ItemArray.All(T => T.ToString() == "") && excelData.Columns.Count > 0)
                {
                    // Adding a column with a DefaultValue to a table that already has rows gives
                    // those rows the default. The whole page is therefore stamped with the values
                    // current at its end, including values read from info rows inside the page.
                    excelData.Columns.Add(new System.Data.DataColumn("账号") { DefaultValue = account });
                    excelData.Columns.Add(new System.Data.DataColumn("账户名称") { DefaultValue = userName });
                    excelData.Columns.Add(new System.Data.DataColumn("开户机构") { DefaultValue = bank });
                    //按照分页合并
                    flowTable.Merge(excelData);
                    // The empty table lets the next header row be taken. Consecutive blank rows do
                    // nothing, because the page then has no columns.
                    excelData = new System.Data.DataTable();
                }

            }
            // Closes the last page the same way. If the page was already reset, only the three
            // columns are merged and no rows are added.
            excelData.Columns.Add(new System.Data.DataColumn("账号") { DefaultValue = account });
            excelData.Columns.Add(new System.Data.DataColumn("账户名称") { DefaultValue = userName });
            excelData.Columns.Add(new System.Data.DataColumn("开户机构") { DefaultValue = bank });
            flowTable.Merge(excelData);
            return flowTable;
        }
    }
}
