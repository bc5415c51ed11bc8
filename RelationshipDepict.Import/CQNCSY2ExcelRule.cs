/*
 * Recognises an account-information export by a query title and a row holding all eighteen account
 * field labels, and copies the rows below that label row into a table. Check searches only the
 * first ten rows and may find the title and the label row on different rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Data;
namespace RelationshipDepict.Import
{
    public class CQNCSY2ExcelRule : BaseExcelRule , IExcelRule
    {
        /// <summary>
        /// Regex alternation: either title satisfies the check.
        /// </summary>
        private static string title = "对私账户基本信息查询|对公账户基本信息查询";

        static List<string> userRule = new List<string>()
        {
"户名"              ,
"卡号"              ,
"账号"              ,
"账户类型"              ,
"币种"              ,
"开户日期"              ,
"开户网点"              ,
"销户日期"              ,
"最后交易日"              ,
"当前余额"              ,
"证件种类"              ,
"证件号码"              ,
"联系电话"              ,
"联系地址"              ,
"工作单位"              ,
"开户代理人姓名"              ,
"代理人证件种类"              ,
"代理人证件号码"              ,
        };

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
                    flowBool = userRule.All(T => dataTable.Rows[i].ItemArray.Contains(T));

                }
                if (accountBool & flowBool)
                {
                    return true;
                }
            }
            return accountBool && flowBool;
        }

        public override DataTable GetFlowData(DataTable dataTable)
        {
            var flowTable = new DataTable();
            foreach (DataRow dr in dataTable.Rows)
            {
                // Only the first label row defines columns, using every cell including blank ones;
                // any later label row also matches here and is dropped.
                if (userRule.All(T => dr.ItemArray.Contains(T)))
                {
                    if (flowTable.Columns.Count == 0)
                    {
                        flowTable.Columns.AddRange(dr.ItemArray.Select(T => new DataColumn(T.ToString())).ToArray());
                      
                    }
                }
                else if (dr.ItemArray.Any(T => T.ToString() != "")
                    && flowTable.Columns.Count > 0)
                {
                    // Rows before the label row and fully blank rows never reach this point; the
                    // rest are copied cell for cell.
                    flowTable.Rows.Add(dr.ItemArray);
                }
            }
            return flowTable;
        }
    }
}
