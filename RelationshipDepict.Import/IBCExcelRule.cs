/*
 * Recognises and flattens a sheet made of blocks, each opened by a holder line with name, account,
 * ID number and ID type, then a header row with every FlowRules title, then data rows. Check needs
 * both markers within the first 100 rows. GetFlowData builds one table per block, with the holder
 * values as three default-valued leading columns, and merges the blocks in order. Both methods
 * share the regex fields, so changing a pattern changes detection and extraction together.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;

namespace RelationshipDepict.Import
{
    public class IBCExcelRule : BaseExcelRule, IExcelRule
    {
        /// <summary>
        /// A row is a header only if, for each title, some cell equals it exactly: Contains
        /// compares whole cell values.
        /// </summary>
        private static List<string> FlowRules = new List<string>
        {
            "账号",
            "币种",
            "卡号",
            "交易时间戳",
            "借贷标志",
            "发生额",
            "余额",
            "注释",
            "对方帐户",
            "服务界面",
            "对方户名",
        };

        /// <summary>
        /// Each capture may be empty, so the literal prefixes alone satisfy these patterns; all
        /// four must hit the same joined row.
        /// </summary>
        private string AccountNameRule = "户名:(?<户名>\\w*)";

        private string AccountRule = "帐号:\\\"\\[(?<账号>\\d*)";

        private string CardRule = "证件号:\\[(?<证件号>\\w*)";

        private string CardTypeRule = "证件类型:\\[(?<证件类型>\\w*)";

        public bool Check(DataTable dataTable)
        {
            bool resultAccountNo = false;
            bool resultFlow = false;

            // The markers may sit on different rows; if the sheet ends before both are seen, the
            // result is false.
            for (int i = 0; i < 100; i++)
            {
                if (i >= dataTable.Rows.Count)
                {
                    return false;
                }

                string resultRow = string.Join(" ", dataTable.Rows[i].ItemArray);

                if (!resultAccountNo)
                {
                    resultAccountNo = Regex.IsMatch(resultRow, AccountNameRule) && Regex.IsMatch(resultRow, AccountRule) && Regex.IsMatch(resultRow, CardRule) && Regex.IsMatch(resultRow, CardTypeRule);
                }

                if (!resultFlow)
                {
                    resultFlow = FlowRules.All(T => dataTable.Rows[i].ItemArray.Contains(T));
                }

                if (resultAccountNo && resultFlow)
                {
                    return true;
                }
            }

            return resultAccountNo & resultFlow;
        }

        #region 获取流水数据
        public override DataTable GetFlowData(DataTable dataTable)
        {
            DataTable table = new DataTable();
            DataTable temp = new DataTable();
            List<int> headerIndexes = new List<int>();
            foreach (DataRow dr in dataTable.Rows)
            {
                string row = string.Join(" ", dr.ItemArray);
                if (Regex.IsMatch(row, AccountNameRule) && Regex.IsMatch(row, AccountRule) && Regex.IsMatch(row, CardRule) && Regex.IsMatch(row, CardTypeRule))
                {
                    // Closes the previous block; the first Merge brings nothing from the empty
                    // starting table.
                    table.Merge(temp);
                    temp = new DataTable();
                    temp.Columns.Add(new DataColumn("账户名称") { DefaultValue = Regex.Match(row, AccountNameRule).Groups[1].Value });
                    temp.Columns.Add(new DataColumn("证件号") { DefaultValue = Regex.Match(row, CardRule).Groups[1].Value });
                    temp.Columns.Add(new DataColumn("证件类型") { DefaultValue = Regex.Match(row, CardTypeRule).Groups[1].Value });
                }
                else if (FlowRules.All(T => dr.ItemArray.Contains(T))
                    && temp.Columns.Count == 3)
                {
                    temp.Columns.AddRange(dr.ItemArray.Where(T => T.ToString() != "").Select(T => new DataColumn(T.ToString())).ToArray());
                    // Remembers which source positions had titles; header cells "账号", "", "币种"
                    // give indexes 0 and 2, so cell 1 of each data row is dropped.
                    headerIndexes = Enumerable.Range(0, dr.ItemArray.Length).Where(c => dr[c].ToString() != "").ToList();
                }
                else if (dr.ItemArray.Any(T => T.ToString() != "")
                    && temp.Columns.Count > 3)
                {
                    DataRow row1 = temp.NewRow();
                    row1.ItemArray = row1.ItemArray.Take(3).Concat(headerIndexes.Select(c => dr[c])).Take(temp.Columns.Count).ToArray();
                    temp.Rows.Add(row1);
                }
            }

            // The last block has no later holder line to close it, so it is merged here.
            table.Merge(temp);
            return table;
        }
        #endregion

    }
}
