/*
 * Recognises a current-account transaction export and turns it into a table with two extra columns
 * for the counterparty's name and account, parsed from remark text. GetFlowData keeps two tables
 * with the same source columns. oldFlowTable lets each row's remark cells be read by column name.
 * flowTable receives the source cells plus the parsed counterparty values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Data;
namespace RelationshipDepict.Import
{
    public class CQNCSYExcelRule : BaseExcelRule , IExcelRule
    {
        private static string title = "对公活期账户明细查询|对私活期账户明细查询";

        static List<string> FlowRule = new List<string>()
        {
"账号"              ,
"交易日期"              ,
"借贷标记"              ,
"交易金额"              ,
"账户余额"              ,
"现转标记"              ,
"备注"              ,
        };
        /// <summary>
        /// Group 1 is the counterparty name and group 2 its digits-only account; otherRule1 reads a
        /// payer remark and otherRule2 a payee remark, e.g. "付款人:甲;付款账号:6222" gives 甲 and 6222.
        /// </summary>
        static string otherRule1 = @"付款人:(?<对手户名>\w*);付款账号:(?<对手帐号>\d*)";
        static string otherRule2 = @"收款人:(?<对手户名>\w*);收款账号:(?<对手帐号>\d*)";
        public bool Check(DataTable dataTable)
        {
            var accountBool = false;
            var flowBool = false;
            for (int i = 0; i <10; i++)
            {
                if (i >= dataTable.Rows.Count)
                {
                    return false;
                }
                if(!accountBool)
                {
                    accountBool = Regex.IsMatch(string.Join("", dataTable.Rows[i].ItemArray), title);
                }
                if (!flowBool)
                {
                    flowBool = FlowRule.All(T => dataTable.Rows[i].ItemArray.Contains(T));

                }
                // & binds before ||, so a header found on the very first row is enough even
                // without a title.
                if (accountBool & flowBool || i==0& flowBool)
                {
                    return true;
                }
            }
            return accountBool && flowBool;
        }

        public override DataTable GetFlowData(DataTable dataTable)
        {
            var flowTable = new DataTable();
            var oldFlowTable = new DataTable();
            var colNameDict = new Dictionary<string, int>();
            string colName=string.Empty;
            foreach (DataRow dr in dataTable.Rows)
            {
                if (FlowRule.All(T => dr.ItemArray.Contains(T)))
                {
                    if (flowTable.Columns.Count == 0)
                    {
                        // Duplicate header texts get numbered suffixes so column names stay
                        // unique: the first 备注 keeps its name, the second becomes 备注_1 and a third
                        // 备注_2.
                        foreach (var value in dr.ItemArray)
                        {
                            colName = value.ToString();
                            if (colNameDict.ContainsKey(colName))
                            {
                                colNameDict[colName] += 1;
                                colName= string.Format("{0}_{1}", colName, colNameDict[colName]);

                            }
                            else
                            {
                                colNameDict.Add(colName, 0);
                            }
                            oldFlowTable.Columns.Add(new DataColumn(colName));
                            flowTable.Columns.Add(new DataColumn(colName));

                        }
                        // The counterparty columns come after all source columns, matching the
                        // order in which values are appended to dataList.
                        if (!flowTable.Columns.Contains("对手帐号"))
                        {
                            flowTable.Columns.Add("对手户名"); 
                            flowTable.Columns.Add("对手帐号"); 
                        }
                      
                    }
                }
                else if (dr.ItemArray.Any(T => T.ToString() != "")
                    && flowTable.Columns.Count > 0)
                {
                    // The row goes into oldFlowTable only so that its cells can be read by name;
                    // tempRow is that new row.
                    oldFlowTable.Rows.Add(dr.ItemArray);
                    var tempRow = oldFlowTable.Rows[oldFlowTable.Rows.Count - 1];
                    var dataList = dr.ItemArray.ToList();
                    // 备注 is tried with the payer pattern, then the payee pattern; 交易备注 is
                    // consulted only when neither matches and that column exists.
                    if (Regex.IsMatch(tempRow["备注"]?.ToString()??"", otherRule1))
                    {
                        var regexValue = Regex.Match(tempRow["备注"]?.ToString() ?? "", otherRule1);
                        dataList.Add(regexValue.Groups[1].Value);
                        dataList.Add(regexValue.Groups[2].Value);
                    }
                    else if (Regex.IsMatch(tempRow["备注"]?.ToString() ?? "", otherRule2))
                    {
                        var regexValue = Regex.Match(tempRow["备注"]?.ToString() ?? "", otherRule2);
                        dataList.Add(regexValue.Groups[1].Value);
                        dataList.Add(regexValue.Groups[2].Value);
                    }
                    else  
                    {
                      
                        if(oldFlowTable.Columns.Contains("交易备注"))
                        {
                            if (Regex.IsMatch(tempRow["交易备注"]?.ToString() ?? "", otherRule1))
                            {
                                var regexValue = Regex.Match(tempRow["交易备注"]?.ToString() ?? "", otherRule1);
                                dataList.Add(regexValue.Groups[1].Value);
                                dataList.Add(regexValue.Groups[2].Value);
                            }
                            else if (Regex.IsMatch(tempRow["交易备注"]?.ToString() ?? "", otherRule2))
                            {
                                var regexValue = Regex.Match(tempRow["交易备注"]?.ToString() ?? "", otherRule2);
                                dataList.Add(regexValue.Groups[1].Value);
                                dataList.Add(regexValue.Groups[2].Value);
                            }
                        }
                    

                    }
                    // When no remark matches, the list holds only the source cells and the two
                    // counterparty columns are left unset.
                    flowTable.Rows.Add(dataList.ToArray());
                }
            }
            return flowTable;
        }
    }
}
