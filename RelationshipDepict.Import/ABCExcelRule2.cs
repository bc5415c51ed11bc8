/*
 * Recognizes a sheet whose header row contains all thirteen names in FlowRule, and turns it into a
 * table with one column per non-blank header cell. Check looks for that row within the first 100
 * rows. GetFlowData builds the columns from the first such row and copies the non-blank rows that
 * follow it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace RelationshipDepict.Import
{
    public class ABCExcelRule2 : BaseExcelRule, IExcelRule
    {

        /// <summary>
        /// Cells must equal these strings exactly, because ItemArray.Contains compares whole cell
        /// values.
        /// </summary>
        private static List<string> FlowRule = new List<string>() { "产品号", "交易日期", "交易时间", "客户名称", "交易金额", "交易后余额", "交易渠道", "摘要", "APSH地点线索", "交易对手账号", "交易对手户名", "交易行号" ,"交易行名称" };

        public bool Check(DataTable dataTable)
        {
            bool headerFlag = false;
            for (int i = 0; i < 100; i++)
            {
                // A sheet with fewer than 100 rows and no header row gives false here.
                if (i >= dataTable.Rows.Count)
                {
                    return false;
                }
                if (!headerFlag)
                {
                    //匹配表头
                    headerFlag = FlowRule.All(T => dataTable.Rows[i].ItemArray.Contains(T));
                }
                if (headerFlag)
                {
                    return true;
                }
            }
            return headerFlag;
        }

        public override DataTable GetFlowData(DataTable dataTable)
        {
            DataTable tableModel = new DataTable();
            //获取数据
            List<int> headerIndexes = new List<int>();
            foreach (DataRow dr in dataTable.Rows)
            {
                //是否是列头
                if (FlowRule.All(T => dr.ItemArray.Contains(T)))
                {
                    // Later copies of the header row are skipped. Example: header cells A, blank,
                    // B give headerIndexes 0 and 2 and the columns A and B. Two identical
                    // non-blank names would make AddRange throw.
                    if (tableModel.Columns.Count == 0)
                    {
                        headerIndexes = Enumerable.Range(0, dr.ItemArray.Length).Where(hc => dr[hc].ToString() != "").ToList();
                        tableModel.Columns.AddRange(dr.ItemArray.Where(T => T.ToString() != "").Select(T => new DataColumn(T.ToString())).ToArray());
                    }
                }
                else if (dr.ItemArray.Any(T => T.ToString() != ""))
                {
                    if (tableModel.Columns.Count > 0)
                    {
                        // Rows before the first header are ignored, and only the cells under the
                        // named header cells are kept.
                        tableModel.Rows.Add(headerIndexes.Select(hc => dr[hc]).ToArray());
                    }
                }
              
            }
            return tableModel;
        }
    }
}
