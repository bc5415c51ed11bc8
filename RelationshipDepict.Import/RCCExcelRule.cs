/*
 * Recognises a transaction sheet by one header row in the first 100 rows and copies its rows into
 * a table. GetFlowData takes columns from the first header row and copies each non-blank row after
 * it, filling an empty twelfth cell with a flag worked out from the balance change since the
 * previous copied row.
 */
using ExcelDataReader;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace RelationshipDepict.Import
{
    public class RCCExcelRule : BaseExcelRule, IExcelRule
    {
        private static List<string> FlowRule = new List<string>() { "交易日期", "交易时间", "新账号", "旧账号", "卡号", "开户机构名称", "交易机构名称", "现转标志", "交易金额", "余额", "交易名称", "借贷标志", "银行号", "对方户名", "对方账号", "户名" };
        public bool Check(DataTable dataTable)
        {
            for (var i = 0; i < 100; ++i)//扫描前100行检索
            {
                if (i >= dataTable.Rows.Count)
                {
                    return false;
                }
                bool flowCheck = FlowRule.All(T => dataTable.Rows[i].ItemArray.Contains(T));
                if (flowCheck)
                {
                    return true;
                }
            }
            return false;
        }

        public override DataTable GetFlowData(DataTable dataTable)
        {
            DataTable dt = new DataTable();
            // Balance cell of the last copied row, used to judge the next row's flag.
            decimal currentLoanStatement = new decimal();
            List<int> headerIndexes = new List<int>();
            foreach (DataRow dr in dataTable.Rows)
            {
                if (FlowRule.All(T => dr.ItemArray.Contains(T)))
                {
                    if (dt.Columns.Count == 0)
                    {
                        headerIndexes = Enumerable.Range(0, dr.ItemArray.Length).Where(hc => dr[hc].ToString() != "").ToList();
                        dt.Columns.AddRange(dr.ItemArray.Where(T => T.ToString() != "").Select(T => new DataColumn(T.ToString())).ToArray());
                    }
                }
                else if (dr.ItemArray.Any(T => T.ToString() != "") && dt.Columns.Count > 0)
                {

                    // Cell 11 is filled in the source row before copying, so the copy carries the
                    // filled value; cells 8 and 9 are parsed as decimals, and a non-numeric value
                    // throws FormatException.
                    if (string.IsNullOrEmpty(dr[11].ToString()))
                    {
                        if (dt.Rows.Count > 0)
                        {
                            // E.g. previous balance 100, amount 30: balance 130 gives 130 - 30 =
                            // 100 and flag 2; balance 70 gives 70 + 30 = 100 and flag 1; any other
                            // balance, and the first copied row, gets 2.
                            if ((decimal.Parse(dr[9].ToString()) - decimal.Parse(dr[8].ToString())) == currentLoanStatement)
                            {
                                dr[11] = 2;
                            }
                            else if ((decimal.Parse(dr[9].ToString()) + decimal.Parse(dr[8].ToString())) == currentLoanStatement)
                            {
                                dr[11] = 1; 
                            }
                            else
                            {
                                dr[11] = 2;
                            }
                            
                        }
                        else
                        {
                            dr[11] = 2;
                        }

                    }

                    dt.Rows.Add(headerIndexes.Select(hc => dr[hc]).ToArray());
                    // Every copied row updates the balance, including rows whose flag was already
                    // set.
                    currentLoanStatement = decimal.Parse(dr[9].ToString());
                }
            }
            return dt;
        }
    }
}
