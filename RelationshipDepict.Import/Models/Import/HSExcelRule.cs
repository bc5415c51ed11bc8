/*
 * Recognises one bank's statement layout in a sheet read into a DataTable and gathers its
 * transaction rows into one table. Check scans at most the first 100 rows for an account line,
 * where both the 户名： and 帐号： patterns match the joined cells, and for a header row holding every
 * FlowRule title. GetFlowData walks all rows in order. An account line stores the name and number
 * and closes the current segment, and the next header opens a new segment whose two extra columns
 * default to those values.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;

namespace RelationshipDepict.Import.Models.Import {
    public class HSExcelRule : BaseExcelRule, IExcelRule {
        /// <summary>
        /// The named group takes word characters after the label, so the value stops at the first
        /// space and never runs into the next joined cell.
        /// </summary>
        private string AccountNameRule = "户名：(?<户名>\\w*)";
        private string AccountRule = "帐号：(?<帐号>\\w*)";

        private static List<string> FlowRule = new List<string>() {
            "交易日期","摘要","交易金额","帐户余额","交易机构",
            "现/转","对方户名","对方账号"
        };

        public bool Check(DataTable dataTable) {
            bool hasAccount = false, hasFlow = false;
            // With fewer than 100 rows, the method returns false once the rows run out, unless
            // both parts were already found.
            for (int i = 0;i < 100;i++) {
                if (i >= dataTable.Rows.Count) {
                    return false;
                }
                var temText = string.Join(" ", dataTable.Rows[i].ItemArray);
                if (!hasAccount) {
                    hasAccount = Regex.IsMatch(temText, AccountNameRule) && Regex.IsMatch(temText, AccountRule);
                }
                if (!hasFlow) {
                    // Contains compares each cell object with the title, so a header cell must
                    // equal its title exactly; other cells may sit in the same row.
                    hasFlow = FlowRule.All(T => dataTable.Rows[i].ItemArray.Contains(T));
                }

                if (hasAccount && hasFlow) {
                    return true;
                }
            }
            return hasAccount && hasFlow;
        }
        /// <summary>
        /// 
        /// 1.查找跟rule一样的。开启账户单元格赋值
        /// 2.在账户单元格内赋值相应值
        /// </summary>
        public override DataTable GetFlowData(DataTable dataTable) {
            DataTable newDataTable = new DataTable();
            DataTable tempDataTable = new DataTable();
            string tempAccount = string.Empty;
            string tempName = string.Empty;

            List<int> headerIndexes = new List<int>();
            foreach (DataRow dr in dataTable.Rows) {
                var tempText = string.Join(" ", dr.ItemArray);
                if (FlowRule.All(T => dr.ItemArray.Contains(T))) {
                    // Only the first header of a segment builds the columns; repeats of it are
                    // skipped by the else branch.
                    if (tempDataTable.Columns.Count == 0) {
                        // Empty header cells are dropped; data rows take the cells under the
                        // named titles.
                        headerIndexes = Enumerable.Range(0, dr.ItemArray.Length).Where(hc => dr[hc].ToString() != "").ToList();
                        tempDataTable.Columns.AddRange(dr.ItemArray.Where(T => T.ToString() != "").Select(T => new DataColumn(T.ToString())).ToArray());
                        // The defaults are the values from the account line read before this
                        // header, so that line must come first for its values to appear.
                        tempDataTable.Columns.Add(new DataColumn("账号") { DefaultValue = tempAccount });
                        tempDataTable.Columns.Add(new DataColumn("账户名称") { DefaultValue = tempName });
                    }
                    else { continue; }
                }
                else if (dr.ItemArray.Any(T => T.ToString() != "")) {
                    if (Regex.IsMatch(tempText, AccountRule) && Regex.IsMatch(tempText, AccountNameRule)) {
                        //账户单元格赋值
                        tempName = Regex.Match(tempText, AccountNameRule).Groups[1].Value;
                        tempAccount = Regex.Match(tempText, AccountRule).Groups[1].Value;
                        // Merge adds any columns the result lacks, so segments are stacked by
                        // column name; the first merge may take a table with no columns.
                        newDataTable.Merge(tempDataTable);
                        tempDataTable = new DataTable();
                        continue;
                    }
                    else if (tempDataTable.Columns.Count > 0) {
                        // The last two columns hold the account values and are filled from their
                        // defaults; the cells under the titles fill the others. For example, 8
                        // titles plus 2 gives 10 columns, and 8 cells are taken.
                        tempDataTable.Rows.Add(headerIndexes.Select(hc => dr[hc]).ToArray());
                    }
                }
            }
            // Closes the last segment, since no later account line is left to merge it.
            newDataTable.Merge(tempDataTable);
            return newDataTable;
        }
    }
}
