/*
 * Recognises one bank's flow-statement layout and turns it into a flat table of transactions.
 * Check looks in the first rows for an account-name marker and for a header row carrying every
 * expected column label. GetFlowData walks the rows once and gathers the rows under a header into
 * a working table. Each account row then stamps that table with two account columns, merges it
 * into the result and starts a new working table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace RelationshipDepict.Import
{
    public class FZCNCBExcelRule : BaseExcelRule, IExcelRule
    {
        private static string AccountRule = "客户名";

        private static List<string> FlowRule = new List<string> { "交易码", "交易日期", "起息日期", "柜员交易号", "非金融标识", "借贷标识", "现转标识", "交易金额", "账户余额", "存折存单号", "摘要代码", "总交易流水号", "摘要", "对方帐号", "对方账户名称", "对方账户开户行", "授权柜员" };

        public bool Check(DataTable dataTable)
        {
            var flag = false;
            var needcol = false;
            // The two markers may sit on different rows, and each flag stays set once found. When
            // the table runs out of rows before both are found, the method returns false.
            for (var i = 0; i < 100; i++)
            {
                if (i >= dataTable.Rows.Count)
                {
                    return false;
                }

                if (!flag)
                {
                    flag = dataTable.Rows[i].ItemArray.Any(T =>
                    {
                        return T.ToString().Contains(AccountRule);
                    });
                }

                if (!needcol)
                {
                    // A header label must equal a cell exactly; being contained in a cell is not
                    // enough.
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
            var accountTable = new DataTable();
            var headerIndexes = new List<int>();

            foreach (DataRow dr in dataTable.Rows)
            {
                if (dr.ItemArray.Any(T =>
                {
                    return T.ToString().Contains(AccountRule);
                }))
                {
                    var accountname = string.Empty;
                    var account = string.Empty;
                    // Each value is the text after the first ':' in its cell. A cell without a
                    // colon is taken whole, because IndexOf then gives -1 and Substring starts at
                    // 0.
                    account = dr.ItemArray[0].ToString().Substring(dr.ItemArray[0].ToString().IndexOf(':') + 1);
                    accountname = dr.ItemArray[1].ToString().Substring(dr.ItemArray[1].ToString().IndexOf(':') + 1);
                    // The columns are added after the block's rows exist, so those rows take the
                    // default values.
                    accountTable.Columns.Add(new DataColumn("账号") { DefaultValue = accountname });
                    accountTable.Columns.Add(new DataColumn("账户名称") { DefaultValue = account });
                    // Merge adds the block's columns to the result by name and appends its rows.
                    // Because a fresh table follows, the next header row rebuilds the columns.
                    result.Merge(accountTable);
                    accountTable = new DataTable();
                }
                else if (FlowRule.All(T => dr.ItemArray.Contains(T)))
                {
                    if (accountTable.Columns.Count == 0)
                    {
                        // Blank header cells are dropped; data rows take the cells at the
                        // positions of the labelled header cells.
                        headerIndexes = dr.ItemArray.Select((T, idx) => new { T, idx }).Where(x => x.T.ToString() != "").Select(x => x.idx).ToList();
                        accountTable.Columns.AddRange(dr.ItemArray.Where(T => T.ToString() != "").Select(T => new DataColumn(T.ToString())).ToArray());
                    }
                }
                else if (dr.ItemArray.Any(T => T.ToString() != "") && accountTable.Columns.Count > 0)
                {
                    var cells = dr.ItemArray;
                    accountTable.Rows.Add(headerIndexes.Select(idx => cells[idx]).ToArray());
                }
            }
            return result;
        }
    }
}
