/*
 * Recognizes a bank statement export laid out in blocks, each opened by a line carrying a customer
 * name and an account number, followed by a header row holding every FlowRule text and then
 * transaction rows. Check scans the first 100 rows for both markers. GetFlowData walks all rows,
 * builds a table per block, stamps each block's rows with the account captured before its header,
 * and merges the blocks into one result.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;

namespace RelationshipDepict.Import.Models.Import
{
    public class BJZXExcelRule : BaseExcelRule, IExcelRule
    {
        /// <summary>
        /// A row counts as the flow header only if every one of these texts appears as a whole cell
        /// value; extra cells are allowed and order does not matter.
        /// </summary>
        private static List<string> FlowRule = new List<string>()
        {
                   "交易日期",
            "交易中文说明",
            "交易摘要码",
            "收方发生额",
            "付方发生额",
            "账号余额",
            "柜员交易号",
            "交易金额",
            "交易码",
            "借贷标识",
            "对方帐号",
            "对方账户名称",
            "对方账户开户行",
            "交易时间"         };
        /// <summary>
        /// Each pattern needs the literal label, a colon and one space, then captures word
        /// characters (Chinese letters included); each has a single group, so Groups[1] reads the
        /// captured value.
        /// </summary>
        private string AccountNameRule = $"客户名: (?<户名>\\w*)";
        private string AccountRule = $"账号: (?<户名>\\w*)";

        public bool Check(DataTable dataTable)
        {
            var isMatchAccName = false;
            var isMatchFlowHead = false;
            // The two markers may sit on different rows and each flag stays set once found; a
            // sheet shorter than 100 rows returns false as soon as the rows run out.
            for (int j = 0; j < 100; j++)
            {
                if (j >= dataTable.Rows.Count)
                    return false;
                var item = dataTable.Rows[j];
                var sb = string.Join(" ", item.ItemArray);
                if (!isMatchAccName)
                    isMatchAccName = Regex.IsMatch(sb, AccountNameRule) && Regex.IsMatch(sb, AccountRule);
                if (!isMatchFlowHead)
                    isMatchFlowHead = FlowRule.All(T => dataTable.Rows[j].ItemArray.Contains(T));
                if (isMatchAccName && isMatchFlowHead)
                    return true;
            }
            return isMatchAccName && isMatchFlowHead;
        }

        public override DataTable GetFlowData(DataTable dataTable)
        {
            var resultTable = new DataTable();
            var itemTable = new DataTable();
            var accountName = string.Empty;
            var accountNumber = string.Empty;
            List<int> headerIndexes = new List<int>();
            foreach (DataRow dr in dataTable.Rows)
            {
                var sb = string.Join(" ", dr.ItemArray);
                // A header row builds columns only while the current table has none, that is at
                // the start or after an account line; repeated headers inside a block are skipped.
                if (FlowRule.All(T => dr.ItemArray.Contains(T)))
                {
                    if (itemTable.Columns.Count == 0)
                    {
                        // headerIndexes keeps positions of non-empty header cells so data rows are
                        // cut to the same columns; e.g. header cells A, "", B give indexes 0 and
                        // 2.
                        headerIndexes = Enumerable.Range(0, dr.ItemArray.Length).Where(hc => dr[hc].ToString() != "").ToList();
                        itemTable.Columns.AddRange(
                            dr.ItemArray.Where(T => T.ToString() != "")//要排除空的字段  否则会报重复字段错误
                            .Select(T => new DataColumn(T.ToString()))
                            .ToArray());
                        // The account columns default to the values captured from the latest
                        // account line, so every data row of this block inherits them.
                        itemTable.Columns.Add(new DataColumn("账号") { DefaultValue = accountNumber });
                        itemTable.Columns.Add(new DataColumn("账户名称") { DefaultValue = accountName });
                    }
                    continue;
                }
                if (dr.ItemArray.Any(T => T.ToString() != ""))
                {
                    // An account line merges the current block into the result and starts a
                    // column-less table, so rows are ignored until the next header rebuilds
                    // columns.
                    if (Regex.IsMatch(sb, AccountNameRule) && Regex.IsMatch(sb, AccountRule))
                    {
                        accountName = Regex.Match(sb, AccountNameRule).Groups[1].Value;
                        accountNumber = Regex.Match(sb, AccountRule).Groups[1].Value;
                        resultTable.Merge(itemTable);
                        itemTable = new DataTable();
                        continue;
                    }
                    if (itemTable.Columns.Count > 0)
                    {
                        // The array omits the two account columns, so they take their defaults.
                        itemTable.Rows.Add(headerIndexes.Select(hc => dr[hc]).ToArray());
                    }
                }
            }

            // Flushes the last block, which no account line follows.
            resultTable.Merge(itemTable);

            return resultTable;
        }
    }
}
