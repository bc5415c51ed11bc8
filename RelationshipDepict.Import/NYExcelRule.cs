/*
 * Recognises a sheet with holder lines of the form 户名： (full-width colon) followed by a name, and
 * a header row holding every FlowRule title, and turns it into one table. GetFlowData fixes the
 * columns from the first header row. It copies each later non-blank row by the header's titled
 * positions and records the holder name last seen. The name column is filled only after the walk.
 * rowNames and the table's rows grow together, so their indexes line up.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;

namespace RelationshipDepict.Import
{
    public class NYExcelRule : BaseExcelRule, IExcelRule
    {
        private static List<string> FlowRule = new List<string>
        {
            "帐号",
            "子账号",
            "卡号",
            "交易流水号",
            "交易序号",
            "交易机构",
            "发生日期",
            "交易时间",
            "凭证名",
            "凭证号码",
            "摘要",
            "对方账号",
            "对方户名",
            "对方开户行",
            "借方金额",
            "贷方金额"
        };

        /// <summary>
        /// The capture may be empty, so the prefix alone marks a holder line.
        /// </summary>
        private string AccountNameRule = "户名：(?<户名>\\w*)";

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
                    resultAccountNo = Regex.IsMatch(resultRow, AccountNameRule);
                }

                if (!resultFlow)
                {
                    resultFlow = FlowRule.All(T => dataTable.Rows[i].ItemArray.Contains(T));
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

            string currentCardName = string.Empty;
            List<int> headerIndexes = new List<int>();
            List<string> rowNames = new List<string>();
            foreach (DataRow dr in dataTable.Rows)
            {
                string resultRow = string.Join(" ", dr.ItemArray);
                // This test does not exclude the branches below: once columns exist, a non-blank
                // holder line is also stored as a data row.
                if (Regex.IsMatch(resultRow, AccountNameRule))
                {
                    // Each holder line sets the name used for the rows that follow it.
                    currentCardName = Regex.Match(resultRow, AccountNameRule).Groups[1].Value;
                }
                if (FlowRule.All(T => dr.ItemArray.Contains(T)))
                {
                    // Later header rows are skipped, neither redefining columns nor becoming data.
                    if (table.Columns.Count == 0)
                    {
                        object[] headerCells = dr.ItemArray;
                        // Header cells "帐号", "", "子账号" give indexes 0 and 2.
                        headerIndexes = Enumerable.Range(0, headerCells.Length)
                            .Where(k => headerCells[k].ToString() != "").ToList();
                        table.Columns.AddRange(dr.ItemArray.Where(T => T.ToString() != "")
                            .Select(T => new DataColumn(T.ToString()))
                            .ToArray());
                    }
                }
                else if (dr.ItemArray.Any(T => T.ToString() != "")
                    && table.Columns.Count > 0)
                {
                    // Only cells under titled header cells are kept, in the header's column order.
                    object[] cells = dr.ItemArray;
                    table.Rows.Add(headerIndexes.Select(k => k < cells.Length ? cells[k] : null).ToArray());
                    rowNames.Add(currentCardName);
                }
            }
            // Added after all rows exist; each row is then given the holder name in force when
            // it was read.
            table.Columns.Add(new DataColumn("账户名称") { DefaultValue = currentCardName });
            // Rows read before any holder line get the empty string.
            for (int k = 0; k < table.Rows.Count; k++)
            {
                table.Rows[k]["账户名称"] = rowNames[k];
            }
            return table;
        }

        #endregion
    }
}
