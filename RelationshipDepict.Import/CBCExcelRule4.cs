/*
 * Recognizes a sheet of account transactions and turns it into a flat transaction table. Check
 * looks in the first 100 rows for the title text and for a row holding all eight flow labels.
 * GetFlowData then builds columns from the first ten-cell header row and copies each later
 * non-blank row, splitting a name out of the first cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Data;

namespace RelationshipDepict.Import
{
    public class CBCExcelRule4 : BaseExcelRule, IExcelRule
    {
        private static string title = "中国建设银行";
          List<string> FlowRules = new List<string>()
                {
                    "交易卡号"            ,
"交易时间"            ,
"交易金额"            ,
"交易对手账卡号"            ,
"对手身份证号"            ,
"对手开户银行"            ,
"交易网点名称"            ,
"交易类型"            ,
             };
        public bool Check(DataTable dataTable)
        {
            var accountBool = false;
            var flowBool = false;
            // A sheet shorter than 100 rows returns false as soon as the rows run out, unless both
            // marks were already found.
            for (int i = 0; i < 100; i++)
            {
                if(i>= dataTable.Rows.Count)
                {
                    return false;
                }

                // Joining the cells lets a label match even when it sits inside a longer cell.
                var rowValue = string.Join(" ",dataTable.Rows[i].ItemArray);
                if(!accountBool)
                {
                    accountBool = rowValue.Contains(title);
                }
                if (!flowBool)
                {
                    // All eight labels must appear in one row's text, not spread across rows.
                    flowBool = FlowRules.All(T => rowValue.Trim().Contains(T));

                }
                if (accountBool && flowBool)
                {
                    return true;
                }
            }
            
            return accountBool&& flowBool;
       


        }

        public override DataTable GetFlowData(DataTable dataTable)
        {
            var flowTable = new DataTable();
          

            foreach (DataRow dr in dataTable.Rows)
            {
                // Only a 10-cell header row counts. Any other width is ignored, and its rows are
                // skipped because no columns exist yet.
                if (FlowRules.All(T => dr.ItemArray.Contains(T))&& dr.ItemArray.Length==10)
                {
                    // Repeated header rows further down are skipped, so columns come only from the
                    // first one.
                    if (flowTable.Columns.Count > 0) continue;
                    // This extra leading column receives the name inserted at index 0 below,
                    // making each row eleven values wide.
                    flowTable.Columns.Add("帐户名称");
                    for (int i = 0; i < dr.ItemArray.Length; i++)
                    {
                         DataColumn dc = new DataColumn(dr.ItemArray[i].ToString());
                        // Headers 3 and 5 are renamed to fixed names, whatever their original
                        // text.
                        if (i == 3)
                        {
                            dc = new DataColumn("借贷标识");

                        }
                        else if (i == 5)
                        {
                            dc = new DataColumn("对手户名");

                        }
                        flowTable.Columns.Add( dc);
                    }
                }
                else if (dr.ItemArray.Any(T => T.ToString() != "")
                    && flowTable.Columns.Count > 0)
                {

               
                    var dataList = dr.ItemArray.ToList();
                      var accountValue = (dataList[0]?.ToString()??"");
                        // The first cell holds digits followed by a name, e.g. "6217001234张三". The
                        // name is split off into a new first column, and the leading digits stay
                        // in cell 0.
                        var name = Regex.Match(accountValue, @"\d*(?<帐号名称>\w*)").Groups[1].Value;
                        // If no leading digits exist, e.g. "张三", cell 0 becomes empty. A cell
                        // starting with a space matches empty, so the name is empty and the cell
                        // stays unchanged.
                        dataList[0] = accountValue.Substring(0, accountValue.Length - name.Length);

                        dataList.Insert(0, name);
                        // Rows before the header are never added, since no columns exist yet.
                        flowTable.Rows.Add(dataList.ToArray());
               
                }
            }
            return flowTable;
        }
    }
}
