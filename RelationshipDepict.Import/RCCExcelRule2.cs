/*
 * Recognises a sheet by a header row containing every FlowRule title, with no holder line, and
 * copies its rows into one table. Check succeeds at the first such header among the first 100
 * rows. GetFlowData takes the columns from the first header and treats every later non-blank row
 * as data.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace RelationshipDepict.Import
{
    public class RCCExcelRule2 : BaseExcelRule, IExcelRule
    {
        private static List<string> FlowRule = new List<string>
        {
            "交易日期",
            "交易时间",
            "客户账号",
            "客户名称",
            "币种",
            "开户机构名称",
            "交易机构名称",
            "交易流水",
            "现转标志",
            "渠道标志",
            "交易金额",
            "余额",
            "交易描述",
            "交易用途",
            "对方账号",
            "对方户名"
        };

        public bool Check(DataTable dataTable)
        {
            bool resultFlow = false;

            // Returns false if the sheet ends before a header is found.
            for (int i = 0; i < 100; i++)
            {
                if (i >= dataTable.Rows.Count)
                {
                    return false;
                }

                if (!resultFlow)
                {
                    resultFlow = FlowRule.All(T => dataTable.Rows[i].ItemArray.Contains(T));
                }

                if (resultFlow)
                {
                    return true;
                }
            }

            return resultFlow;
        }

        #region 获取流水数据

        public override DataTable GetFlowData(DataTable dataTable)
        {
            DataTable table = new DataTable();

            List<int> headerIndexes = new List<int>();
            foreach (DataRow dr in dataTable.Rows)
            {

                if (FlowRule.All(T => dr.ItemArray.Contains(T)))
                {
                    // Later header rows also pass the outer test, so they are skipped rather than
                    // stored as data.
                    if (table.Columns.Count == 0)
                    {
                        // Empty header cells are skipped; data rows take the cells under the
                        // named header cells.
                        headerIndexes = Enumerable.Range(0, dr.ItemArray.Length).Where(hc => dr[hc].ToString() != "").ToList();
                        table.Columns.AddRange(dr.ItemArray.Where(T => T.ToString() != "")
                            .Select(T => new DataColumn(T.ToString()))
                            .ToArray());
                    }
                }
                else if (dr.ItemArray.Any(T => T.ToString() != "")
                    && table.Columns.Count > 0)
                {
                    // Values are taken from the remembered positions, so each lands under its
                    // header title.
                    table.Rows.Add(headerIndexes.Select(hc => dr[hc]).ToArray());
                }
            }
            return table;
        }

        #endregion
    }
}
