/*
 * Recognises a second statement layout and extracts its transactions. In this layout an account
 * block lists 账号, 户名, 卡号 and 货币 as labels, with each value in the next cell. Check looks in the
 * first 100 rows for a row with all four labels and a header row with every FlowRule title.
 * GetFlowData reads account values only while no header is open and collects the cells under the
 * header titles. At the first all-empty row it closes the segment by adding four account columns
 * and merging it into the result. The account values carry over to later segments until a new
 * account block is read.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace RelationshipDepict.Import.Models.Import {
    public class PABExcelRule : BaseExcelRule, IExcelRule {

        private static List<string> AccountRule = new List<string>() {
            "账号","户名","卡号","货币"
        };

        private static List<string> FlowRule = new List<string>() {
             "传票号", "D/C", "交易日期", "交易时间", "交易金额", "可用余额", "交易机构", "经办柜员",
                "摘要", "备注", "交易对手名称", "交易对手账号"
        };

        public bool Check(DataTable dataTable) {
            bool hasAccount = false, hasFlow = false;
            // With fewer than 100 rows, the method returns false once the rows run out, unless
            // both parts were found earlier.
            for (int i = 0;i < 100;i++) {
                if (i >= dataTable.Rows.Count) {
                    return false;
                }
                if (!hasAccount) {
                    hasAccount = AccountRule.All(T => dataTable.Rows[i].ItemArray.Contains(T));
                }
                if (!hasFlow) {
                    hasFlow = FlowRule.All(T => dataTable.Rows[i].ItemArray.Contains(T));
                }
                if (hasAccount && hasFlow) {
                    return true;
                }
            }
            return hasAccount && hasFlow;
        }

        /// <summary>
        /// 普通银行单元格匹配
        /// 
        /// 1.查找跟rule一样的。开启账户单元格赋值
        /// 2.在账户单元格内赋值相应值
        /// 3.数量大于0  查找全空的列的上一行,填入账户
        /// </summary>
        public override DataTable GetFlowData(DataTable dataTable) {
            DataTable newDataTable = new DataTable();
            DataTable tempDataTable = new DataTable();
            string tempAccount = string.Empty;
            string tempName = string.Empty;
            string tempCard = string.Empty;
            string tempCurrency = string.Empty;

            List<int> headerIndexes = new List<int>();
            foreach (DataRow dr in dataTable.Rows) {
                //是首行
                if (FlowRule.All(T => dr.ItemArray.Contains(T))) {
                    if (tempDataTable.Columns.Count == 0) {
                        // These are the positions of the non-empty header cells; each data row is
                        // cut to them so its values line up with the columns.
                        headerIndexes = Enumerable.Range(0, dr.ItemArray.Length).Where(hc => dr[hc].ToString() != "").ToList();
                        tempDataTable.Columns.AddRange(dr.ItemArray.Where(T => T.ToString() != "").Select(T => new DataColumn(T.ToString())).ToArray());
                    }
                    else { continue; }
                }
                else if (dr.ItemArray.Any(T => T.ToString() != "")) {
                    // Only rows before a header are searched for the account block; non-empty rows
                    // there without all four labels are ignored.
                    if (tempDataTable.Columns.Count == 0) {
                        //账户单元格赋值
                        if (AccountRule.All(T => dr.ItemArray.Contains(T))) {
                            // Each value is the cell just right of its label; for a row 账号 | 123 |
                            // 户名 | X, IndexOf gives 0 and the account is read from cell 1.
                            tempAccount = dr.ItemArray[dr.ItemArray.ToList().IndexOf("账号") + 1].ToString();
                            tempName = dr.ItemArray[dr.ItemArray.ToList().IndexOf("户名") + 1].ToString();
                            tempCard = dr.ItemArray[dr.ItemArray.ToList().IndexOf("卡号") + 1].ToString();
                            tempCurrency = dr.ItemArray[dr.ItemArray.ToList().IndexOf("货币") + 1].ToString();
                        }
                    }
                    else if (tempDataTable.Columns.Count > 0) {
                        // Only the cells under the named header cells are kept.
                        tempDataTable.Rows.Add(headerIndexes.Select(hc => dr[hc]).ToArray());
                    }
                }
                else if (dr.ItemArray.All(T => T.ToString() == "") && tempDataTable.Columns.Count > 0) {
                    // These columns are added after the rows already exist, so each existing row
                    // takes the defaults. Every transaction of the segment therefore gets the
                    // account values read before its header.
                    tempDataTable.Columns.Add(new DataColumn("账号") { DefaultValue = tempAccount });
                    tempDataTable.Columns.Add(new DataColumn("账户名称") { DefaultValue = tempName });
                    tempDataTable.Columns.Add(new DataColumn("卡号") { DefaultValue = tempCard });
                    tempDataTable.Columns.Add(new DataColumn("货币") { DefaultValue = tempCurrency });
                    // Merge adds missing columns, so segments are stacked by column name.
                    newDataTable.Merge(tempDataTable);
                    tempDataTable = new DataTable();
                    continue;
                }
            }
            // Closes the last segment when the sheet ends without a blank row. If a blank row
            // already closed it, this adds only the four account columns and no rows.
            tempDataTable.Columns.Add(new DataColumn("账号") { DefaultValue = tempAccount });
            tempDataTable.Columns.Add(new DataColumn("账户名称") { DefaultValue = tempName });
            tempDataTable.Columns.Add(new DataColumn("卡号") { DefaultValue = tempCard });
            tempDataTable.Columns.Add(new DataColumn("货币") { DefaultValue = tempCurrency });
            newDataTable.Merge(tempDataTable);
            return newDataTable;
        }
    }
}
