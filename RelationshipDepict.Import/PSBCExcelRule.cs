/*
 * Reads a bank statement sheet whose account sections open with labelled lines in the first
 * column, followed by a padded flow header and transaction rows. Check looks for the account label
 * and the exact padded header within the first 100 rows. GetAccountData and GetFlowData walk the
 * rows with the same branch chain and parse labelled lines through GetHeaderData into eight local
 * strings. GetAccountData writes those eight values once per flow header. GetFlowData puts them in
 * front of every transaction row that follows a header.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace RelationshipDepict.Import
{
    /// <summary>
    /// 邮政储蓄
    /// </summary>
    public class PSBCExcelRule : BaseExcelRule, IExcelRule
    {
        #region 字段和属性
        /// <summary>
        /// 账号表格 判断规则
        /// </summary>
        private static string AccountRule = "账号";
        /// <summary>
        /// 流水表格 判断规则
        /// </summary>
        private static List<string> FlowRule = new List<string>
        {
            "序号","交易日期  ","交易渠道  ","摘要      ","交易金额                ","账户余额                ","对方账号/卡号/汇票号","交易机构名称                    ","其他                "
        };
        #endregion

        /// <summary>
        /// Same rule as the other banks: the account label and the full flow header must both
        /// appear within the first 100 rows.
        /// </summary>
        public bool Check(System.Data.DataTable data)
        {
            // Each flag stays true once set, so the account label and the flow header may be found
            // on different rows in either order.
            var hasaccount = false;
            var hasflow = false;
            for (int i = 0; i < 100; i++)
            {
                if (i >= data.Rows.Count) //到100行都没识别完成 返回false
                    return false;
                if (!hasaccount)
                    hasaccount = data.Rows[i].ItemArray.Any(T => T.ToString().Contains(AccountRule));
                // The header strings carry trailing spaces and are compared against whole cell
                // values, so a cell padded differently does not match.
                if (!hasflow)
                    hasflow = FlowRule.All(T => data.Rows[i].ItemArray.Contains(T));

                if (hasaccount && hasflow)
                    return true;
            }
            return hasaccount && hasflow;
        }





        /// <summary>
        /// 获取账户表格信息
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public override DataTable GetAccountData(DataTable data)
        {
            // These columns are fixed, and their order must match the eight values added at the
            // flow header below.
            DataTable dtResult = new DataTable();
            //添加列名
            dtResult.Columns.Add("账号", System.Type.GetType("System.String"));
            dtResult.Columns.Add("账户名称", System.Type.GetType("System.String"));
            dtResult.Columns.Add("开户机构号", System.Type.GetType("System.String"));
            dtResult.Columns.Add("开户机构名称", System.Type.GetType("System.String"));
            dtResult.Columns.Add("储种", System.Type.GetType("System.String"));
            dtResult.Columns.Add("账户状态", System.Type.GetType("System.String"));
            dtResult.Columns.Add("币种", System.Type.GetType("System.String"));
            dtResult.Columns.Add("资金形态", System.Type.GetType("System.String"));

            // All of these start empty, so a field whose line never appears before the first flow
            // header is written as an empty string.
            string cardNumber = "";
            string name = "";
            string mechanismNumber = "";
            string mechanismName = "";
            string type = "";
            string status = "";
            string currency = "";
            string fundform = "";

            //获取账户信息
            foreach (DataRow dr in data.Rows)
            {
                //转换中文：为英文:
                string headerrow = dr.ItemArray[0].ToString().Replace('：', ':');
                // The full-width colon has already been replaced, so GetHeaderData only needs ':'.
                // The branches are tested in order and a row is taken by the first that matches.
                if (headerrow.Contains("开户机构号")) //开户机构号:...  开户机构名称:...
                {
                    // GetHeaderData stores the first labelled value in the first ref and the last
                    // in the second. For example, 开户机构号:A and 开户机构名称:B separated by a no-break
                    // space give A and B.
                    GetHeaderData(headerrow, ref mechanismNumber, ref mechanismName);
                }
                else if (headerrow.Contains("账号") && !headerrow.Contains("序号"))
                {
                    // Reads the card number from the first labelled piece and the name from the
                    // last. The 序号 test keeps any first cell mentioning 序号 out of this branch.
                    GetHeaderData(headerrow, ref cardNumber, ref name);
                }
                else if (headerrow.Contains("账户状态"))//储种:活期储蓄存款  账户状态:正常 开户日期:2017-12-27  资金形态:定率定额险托管  币种:人民币
                {
                    // With no-break spaces between the pieces, the whole-line call sets type from
                    // 储种 and currency from the last piece. The later calls start at their own
                    // label, so status and fundform take the piece beginning there. Currency is
                    // rewritten each time with that same last piece.
                    if (headerrow.Contains("储种"))
                        GetHeaderData(headerrow, ref type, ref currency);
                    GetHeaderData(headerrow.Substring(headerrow.IndexOf("账户状态")), ref status, ref currency);
                    if (headerrow.Contains("资金形态"))
                        GetHeaderData(headerrow.Substring(headerrow.IndexOf("资金形态")), ref fundform, ref currency);
                }
                else if (headerrow.Contains("资金形态"))
                {
                    // Here the first labelled value is stored in type and the last in currency.
                    GetHeaderData(headerrow, ref type, ref currency);
                }
                //判断是否到流水
                else if (FlowRule.All(T => dr.ItemArray.Contains(T)))
                {
                    //账户信息完毕，添加至
                    List<object> oo = new List<object>();
                    // This order follows the eight columns declared above; changing either side
                    // shifts values into other columns.
                    oo.Add(cardNumber);
                    oo.Add(name);
                    oo.Add(mechanismNumber);
                    oo.Add(mechanismName);
                    oo.Add(type);
                    oo.Add(status);
                    oo.Add(currency);
                    oo.Add(fundform);
                    // One account row is written per flow header, so a file holding several
                    // accounts gives several rows. Values carry over from earlier sections when a
                    // section lacks a line.
                    dtResult.Rows.Add(oo.ToArray());
                }
            }
            //数据添加完毕，将账户信息带回
            return dtResult;
        }



        /// <summary>
        /// 获取流水账户信息
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public override DataTable GetFlowData(DataTable data)
        {
            DataTable dtResult = new DataTable();
            //添加列名
            dtResult.Columns.Add("账号", System.Type.GetType("System.String"));
            dtResult.Columns.Add("账户名称", System.Type.GetType("System.String"));
            dtResult.Columns.Add("开户机构号", System.Type.GetType("System.String"));
            dtResult.Columns.Add("开户机构名称", System.Type.GetType("System.String"));
            dtResult.Columns.Add("储种", System.Type.GetType("System.String"));
            dtResult.Columns.Add("账户状态", System.Type.GetType("System.String"));
            dtResult.Columns.Add("币种", System.Type.GetType("System.String"));
            dtResult.Columns.Add("资金形态", System.Type.GetType("System.String"));

            // Set at each flow header and cleared at each 开户机构号 line, this flag decides whether
            // non-empty rows become transactions.
            bool hasflow = false;
            // Holds the source indexes of the named header cells, taken from the first flow header
            // only.
            List<int> flowcols = new List<int>();
            string cardNumber = "";
            string name = "";
            string mechanismNumber = "";
            string mechanismName = "";
            string type = "";
            string status = "";
            string currency = "";
            string fundform = "";
            foreach (DataRow dr in data.Rows)
            {
                //转换中文：为英文:
                string headerrow = dr.ItemArray[0].ToString().Replace('：', ':');
                if (headerrow.Contains("开户机构号")) //开户机构号:...  开户机构名称:...
                {
                    // A new account section stops collecting transactions until its own flow
                    // header is seen.
                    hasflow = false;
                    GetHeaderData(headerrow, ref mechanismNumber, ref mechanismName);
                }
                else if (headerrow.Contains("账号") && !headerrow.Contains("序号"))
                {
                    GetHeaderData(headerrow, ref cardNumber, ref name);
                }
                else if (headerrow.Contains("账户状态"))//储种:活期储蓄存款  账户状态:正常 开户日期:2017-12-27  资金形态:定率定额险托管  币种:人民币
                {
                    if (headerrow.Contains("储种"))
                        GetHeaderData(headerrow, ref type, ref currency);
                    GetHeaderData(headerrow.Substring(headerrow.IndexOf("账户状态")), ref status, ref currency);
                    if (headerrow.Contains("资金形态"))
                        GetHeaderData(headerrow.Substring(headerrow.IndexOf("资金形态")), ref fundform, ref currency);
                }
                else if (headerrow.Contains("资金形态"))
                {
                    GetHeaderData(headerrow, ref type, ref currency);
                }
                //判断是否到流水
                else if (FlowRule.All(T => dr.ItemArray.Contains(T)))
                {
                    hasflow = true;
                    //添加列头信息
                    if (dtResult.Columns.Count == 8)
                    {
                        flowcols = Enumerable.Range(0, dr.ItemArray.Length).Where(i => dr.ItemArray[i].ToString() != "").ToList();
                        dtResult.Columns.AddRange(dr.ItemArray.Where(T => T.ToString() != "").Select(T => new DataColumn(T.ToString())).ToArray());
                    }
                    continue;
                }

                // Account lines other than 开户机构号 also reach this check. They stay out of the
                // transactions only when a 开户机构号 line before them has already cleared hasflow.
                if (dr.ItemArray.Any(T => T.ToString() != ""))
                {
                    if (hasflow)
                    {
                        List<object> oo = new List<object>();
                        oo.Add(cardNumber);
                        oo.Add(name);
                        oo.Add(mechanismNumber);
                        oo.Add(mechanismName);
                        oo.Add(type);
                        oo.Add(status);
                        oo.Add(currency);
                        oo.Add(fundform);
                        // Only the cells under named flow headers are appended after the eight account values.
                        // DataTable rejects a row with more values than columns.
                        oo.AddRange(flowcols.Select(i => dr[i]));
                        dtResult.Rows.Add(oo.ToArray());
                    }
                    else
                        continue;
                }
            }

            //数据添加完毕，将账户信息带回
            return dtResult;
        }


        /// <summary>
        /// 获取账户信息
        /// </summary>
        /// <param name="rowdata"></param>
        /// <param name="s1"></param>
        /// <param name="s2"></param>
        private void GetHeaderData(string rowdata, ref string s1, ref string s2)
        {
            // Only no-break spaces split the pieces. A line separated by ordinary spaces stays one
            // piece, so both ref values get the text after its first ':'.
            string[] headerrows = rowdata.Split(new char[] { '\u00A0' }, StringSplitOptions.RemoveEmptyEntries);
            // First and Last throw InvalidOperationException when no piece contains ':', so each
            // caller's line must hold at least one labelled value.
            string s_1 = headerrows.First(s => s.Contains(':'));
            string s_2 = headerrows.Last(s => s.Contains(':'));
            // Only the text after the first ':' in each piece is kept; any further ':' inside the
            // value stays in it.
            s1 = s_1.Substring(s_1.IndexOf(':') + 1);
            s2 = s_2.Substring(s_2.IndexOf(':') + 1);
        }
    }
}
