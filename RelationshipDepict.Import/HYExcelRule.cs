using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;

namespace RelationshipDepict.Import
{
    /// <summary>
    /// Recognised by the flow header alone; the card number and name are read from labelled lines
    /// with regexes.
    /// </summary>
    public class HYExcelRule : BaseExcelRule, IExcelRule
    {
        /// <summary>
        /// 卡号 判断规则
        /// </summary>
        private static string accountRule = "卡号：(?<卡号>.*)";
        /// <summary>
        /// 客户名称 判断规则
        /// </summary>
        private static string nameRule = "客户名称：(?<名称>.*)";

        /// <summary>
        /// 流水表格 判断规则
        /// </summary>
        private static List<string> FlowRule = new List<string>
        {
            "交易类型","记账日期","机构","终端号","交易代码","柜员号","金额","余额","交易时间","核准柜员","对转账号","货币","日志号","册号","序号","提示码","摘要","交易渠道","交易描述","对手账号","对手姓名","对手账号开户行号","对手账号开户行名","备注"
        };
        /// <summary>
        /// The same 100-row limit applies: a table shorter than that without the header returns
        /// false.
        /// </summary>
        public bool Check(System.Data.DataTable dataTable)
        {
            var hasFlow = false;
            for (int i = 0; i < 100; i++)
            {
                if (i >= dataTable.Rows.Count)
                    return false;
                if (!hasFlow)
                    hasFlow = FlowRule.All(T => dataTable.Rows[i].ItemArray.Contains(T));

                if (hasFlow)
                    return true;
            }
            return hasFlow;
        }


        /// <summary>
        /// 获取流水账户信息
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public override DataTable GetFlowData(DataTable dataTable)
        {
            DataTable dtFlow = new DataTable();
            List<int> headerIndexes = new List<int>();

            string cardNumber = "";
            string name = "";
            //获取账户信息
            foreach (DataRow dr in dataTable.Rows)
            {
                //交易类型 记账日期 机构 终端号 交易代码 柜员号 金额 余额 交易时间 核准柜员 对转账号 货币 日志号 册号 序号 提示码 摘要 交易渠道 交易描述 对手账号 对手姓名 对手账号开户行号 对手账号开户行名 备注
                if (FlowRule.All(T => dr.ItemArray.Contains(T)))
                {
                    //添加列头信息
                    if (dtFlow.Columns.Count == 0)
                    {
                        headerIndexes = Enumerable.Range(0, dr.ItemArray.Length).Where(i => dr[i].ToString() != "").ToList();
                        dtFlow.Columns.AddRange(dr.ItemArray.Where(T => T.ToString() != "").Select(T => new DataColumn(T.ToString())).ToArray());
                    }
                    continue;
                }

                if (dr.ItemArray.Any(T => T.ToString() != ""))
                {
                    // Cells are joined with spaces so a label and its value in separate cells
                    // still match. The patterns use the full-width colon.
                    string rowdatastr = string.Join(" ", dr.ItemArray);
                    if (Regex.IsMatch(rowdatastr, accountRule))
                    {
                        cardNumber = Regex.Match(rowdatastr, accountRule).Groups[1].Value.Trim();
                        continue;
                    }
                    //客户名称：张三             账户状态：存续
                    if (Regex.IsMatch(rowdatastr, nameRule))
                    {
                        // The group runs to the end of the joined line. Other labels on the same
                        // line, like 账户状态 in the example above, stay in the name.
                        name = Regex.Match(rowdatastr, nameRule).Groups[1].Value.Trim();
                        continue;
                    }
                }
                if (dr.ItemArray.Any(T => T.ToString() != "") && dtFlow.Columns.Count > 0)
                {
                    // Rows take the cells under the named header cells; rows before the header are dropped because
                    // there are no columns yet.
                    dtFlow.Rows.Add(headerIndexes.Select(i => dr[i]).ToArray());
                }
            }


            // Adding a column with a DefaultValue fills existing rows, so every row gets the last
            // card number and name found anywhere in the sheet. Both are empty strings if none was
            // found.
            dtFlow.Columns.Add(new DataColumn("账号") { DefaultValue = cardNumber });
            dtFlow.Columns.Add(new DataColumn("帐户名") { DefaultValue = name });

            return dtFlow;
        }
    }
}
