/*
 * Recognises a bank statement sheet in which holder blocks (a label row, then a row of holder
 * values) are mixed with transaction rows, and flattens the transactions into one table. Check
 * only looks for both header kinds near the top. GetFlowData walks the rows once, carries the
 * current holder's name, ID type and ID number forward, and appends them to every transaction row
 * that follows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
namespace RelationshipDepict.Import
{
    public class CQABCExcelRule : BaseExcelRule , IExcelRule
    {
        /// <summary>
        /// Holder labels. Check needs each label only as a substring of some cell in one row, while
        /// GetFlowData needs each one as an exact cell value.
        /// </summary>
        static List<string> UserRule = new List<string>()
        {
        "户名"      ,
        "账号"      ,
        "卡号"      ,
        "开户证件名称"      ,
        "证件号码"      ,
        };

        static List<string> FlowRule = new List<string>()
        {
"账号"              ,
"交易日期"              ,
"收方发生额"              ,
"付方发生额"              ,
"交易对手帐号"              ,
"交易对手名称"              ,
        };
      
        public bool Check(DataTable dataTable)
        {
            var accountBool = false;
            var flowBool = false;
            // Only the first 100 rows are searched, and the two header kinds may sit on different
            // rows; a table that ends before both are seen gives false.
            for (int i = 0; i <100; i++)
            {
                if (i >= dataTable.Rows.Count)
                {
                    return false;
                }
                if(!accountBool)
                {
                    accountBool = UserRule.All(T =>
                    dataTable.Rows[i].ItemArray.FirstOrDefault(k=>k.ToString().Contains(T))!=null);
                }
                if (!flowBool)
                {
                    flowBool = FlowRule.All(T => dataTable.Rows[i].ItemArray.Contains(T));

                }
                if (accountBool & flowBool)
                {
                    return true;
                }
            }
            return accountBool && flowBool;
        }

        public override DataTable GetFlowData(DataTable dataTable)
        {
            var flowTable = new DataTable();
          
            string acountNoCol = string.Empty;
            string acountNameCol=string.Empty;
            string acountCodeNoCol = string.Empty;
            string acountTypeCol = string.Empty;
            // Set on a holder label row so that the next row is read as that holder's values and
            // skipped as a transaction.
            bool IstRow= false;
            List<int> headerIndexes = new List<int>();
            foreach (DataRow dr in dataTable.Rows)
            {
                if(IstRow)
                {
                    // The four strings first hold column indexes from the label row and are then
                    // overwritten with the values found there; with 户名 in cell 0, acountNameCol
                    // goes from "0" to the text in cell 0 of this row.
                    acountNoCol = dr[int.Parse(acountNoCol)]?.ToString() ?? "";
                    acountNameCol = dr[int.Parse(acountNameCol)]?.ToString() ?? "";

                    acountCodeNoCol = dr[int.Parse(acountCodeNoCol)]?.ToString() ?? "";
                    acountTypeCol = dr[int.Parse(acountTypeCol)]?.ToString() ?? "";
                
                    IstRow = false;
                    // The values row is no transaction.
                    continue;
                }
                if (UserRule.All(T => dr.ItemArray.Contains(T)))
                {
                    IstRow = true;
                    acountNoCol = dr.ItemArray.ToList().IndexOf("账号").ToString() ?? "";
                    acountNameCol = dr.ItemArray.ToList().IndexOf("户名").ToString() ?? "";
                    acountTypeCol = dr.ItemArray.ToList().IndexOf("开户证件名称").ToString() ?? "";

                    acountCodeNoCol = dr.ItemArray.ToList().IndexOf("证件号码").ToString() ?? "";
                }
                    if (FlowRule.All(T => dr.ItemArray.Contains(T)))
                {
                    // Only the first transaction header defines the columns; repeated header rows
                    // take this branch, so they are neither columns nor data.
                    if (flowTable.Columns.Count == 0)
                    {
                        // Empty header cells are dropped. Data rows take the cells under the
                        // named header cells.
                        headerIndexes = Enumerable.Range(0, dr.ItemArray.Length).Where(hc => dr[hc].ToString() != "").ToList();
                        flowTable.Columns.AddRange(dr.ItemArray.Where(T=>T.ToString()!="").Select
                            (T => new DataColumn(T.ToString())).ToArray());
                        // Each row carries the details of the holder block above it.
                        flowTable.Columns.Add(new DataColumn("账户名称"));
                        flowTable.Columns.Add(new DataColumn("证件类型"));
                        flowTable.Columns.Add(new DataColumn("证件号码"));
                    }
                }
                // A later holder block's header row is no transaction.
                else if (dr.ItemArray.Any(T => T.ToString() != "")
                    && flowTable.Columns.Count > 0 && !IstRow)
                {
                    // Cells are picked by header position, then name, ID type and ID number are
                    // appended in the same order as the three added columns.
                    flowTable.Rows.Add(headerIndexes.Select(hc => dr[hc]).Concat(new object[] { acountNameCol, acountTypeCol, acountCodeNoCol }).ToArray());
                }
            }

            return flowTable;
        }
    }
}
