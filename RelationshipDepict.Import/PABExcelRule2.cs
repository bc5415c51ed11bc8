/*
 * Recognises and flattens a sheet made of blocks. Each block opens with a line holding a name,
 * then （身份证号码： and an ID number, followed by a header row with every FlowRules title and then data
 * rows. GetFlowData builds one table per block, with name and ID as two default-valued leading
 * columns, and merges the blocks in order. Check only needs both markers within the first 100
 * rows.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;

namespace RelationshipDepict.Import
{
    public class PABExcelRule2 : BaseExcelRule, IExcelRule
    {
        private static List<string> FlowRules = new List<string>
        {
            "卡号",
            "交易日期",
            "交易金额",
            "清算币种",
            "商户号",
            "商户名称",
        };

        /// <summary>
        /// Group 1 is the name and group 2 the ID; both may be empty, so the literal （身份证号码： alone
        /// marks a holder line.
        /// </summary>
        private string CardRule = "(?<户名>\\w*)（身份证号码：(?<证件号>\\w*)";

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
                    resultAccountNo = Regex.IsMatch(resultRow, CardRule);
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
                if (Regex.IsMatch(row, CardRule))
                {
                    // Closes the previous block; the first call merges the empty starting table.
                    table.Merge(temp);
                    temp = new DataTable();
                    temp.Columns.Add(new DataColumn("账户名称") { DefaultValue = Regex.Match(row, CardRule).Groups[1].Value });
                    temp.Columns.Add(new DataColumn("证件号") { DefaultValue = Regex.Match(row, CardRule).Groups[2].Value });
                }
                else if (FlowRules.All(T => dr.ItemArray.Contains(T))
                    && temp.Columns.Count == 2)
                {
                    // An 8-cell header with two blank cells yields six indexes and six added
                    // columns, eight columns in all.
                    headerIndexes = Enumerable.Range(0, dr.ItemArray.Length).Where(hc => dr[hc].ToString() != "").ToList();
                    temp.Columns.AddRange(dr.ItemArray.Where(T => T.ToString() != "").Select(T => new DataColumn(T.ToString())).ToArray());
                }
                else if (dr.ItemArray.Any(T => T.ToString() != "")
                    && temp.Columns.Count > 2)
                {
                    DataRow row1 = temp.NewRow();
                    // The first two values keep the holder defaults; the sheet cells under the
                    // named header cells follow.
                    row1.ItemArray = row1.ItemArray.Take(2).Concat(headerIndexes.Select(hc => dr[hc])).Take(temp.Columns.Count).ToArray();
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
