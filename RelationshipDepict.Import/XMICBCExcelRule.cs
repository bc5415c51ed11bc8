/*
 * Parses one bank's spreadsheet export that holds an account table and flow tables, each found by
 * a header row whose cells equal fixed labels exactly. Check passes when, within the first 100
 * rows, all 18 account labels sit in one row and all 28 flow labels in one row. GetAccountData
 * builds a table from the first account header and the rows under it. GetFlowData gathers each
 * flow block under its header, tags it with an account name read from the account section, and
 * merges all blocks. GetTableHeaderIndex picks one of the two by the rule text and passes the
 * resulting column names to the base class.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace RelationshipDepict.Import
{
    /// <summary>
    /// 解析excel文件，为了解析结果文件
    /// </summary>
    public class XMICBCExcelRule : BaseExcelRule, IExcelRule
    {
        /// <summary>
        /// 规则1
        /// </summary>
        private static List<string> AccountRule = new List<string>() { "查询Id" ,"姓名", "证件类型", "证件号码", "客户编号", "账号类型"
            , "账号", "币种", "子账户序号", "账户状态", "开户日期", "开户网点", "账户余额", "账号对应卡号", "卡片状态", "余额日期", "销户日期", "销户机构 " };

        /// <summary>
        /// 规则2
        /// </summary>
        private static List<string> FlowRule = new List<string>() {  "账号",	"币种"	,"卡号"	,"交易时间戳"	,"工作日期"	,"借贷标志"	,"发生额"	,"余额"	,"注释"	,"对方帐户"	,"对方客户编号"	,"交易地区号"	,"交易地区号(原始)"	,"交易网点号"	,"交易网点号(原始)"	,"帐户物理网点号"	,"柜员号"	,"授权柜员号"	,"交易代码"	,"服务界面"	,"交易日期"	,"记帐时间"	,"零售存取款摘要"	,"钞汇标志"	,"终端号"	,"交易场所简称"	,"对方户名"	,"对方开户行名 " };

        /// <summary>
        /// 检查数据是否符合此自定义规则
        /// </summary>
        /// <param name="dataTable"></param>
        /// <returns></returns>
        public bool Check(DataTable dataTable)
        {
            bool aOK = false;
            bool fOK = false;
            // Each flag latches once its header is found, so the two headers may sit on different
            // rows; running out of rows before both are found gives false.
            for (int i = 0; i < 100; ++i)
            {
                if (i >= dataTable.Rows.Count)
                {
                    return false;
                }
                if (!aOK)
                {
                    // ItemArray.Contains compares whole cell values, so a label inside a longer
                    // cell, or with different spacing, does not count.
                    aOK = AccountRule.All(T => dataTable.Rows[i].ItemArray.Contains(T));
                }
                if (!fOK)
                {
                    fOK = FlowRule.All(T => dataTable.Rows[i].ItemArray.Contains(T));
                }
                if (aOK && fOK)
                {
                    return true;
                }
            }
            return aOK && fOK;
        }

        /// <summary>
        /// 获取账户数据
        /// </summary>
        /// <param name="dataTable"></param>
        /// <returns></returns>
        public override DataTable GetAccountData(DataTable dataTable)
        {
            DataTable dt = new DataTable();
            List<string> ls = new List<string>();
            bool isFlow = false;
            List<int> headerIndexes = new List<int>();

            foreach (DataRow dr in dataTable.Rows)
            {
                // Only the first account header row defines the columns; repeated account headers
                // are skipped.
                if (AccountRule.All(T => dr.ItemArray.Contains(T)))
                {
                    if (dt.Columns.Count == 0)
                    {
                        // Blank cells are dropped, so columns are named by the non-empty header
                        // cells in order; data rows keep the cells under them below.
                        headerIndexes = Enumerable.Range(0, dr.ItemArray.Length).Where(hc => dr[hc].ToString() != "").ToList();
                        // Example: header cells A, "", B give indexes 0 and 2 and columns A and B,
                        // so a data row x, y, z is stored as x, z.
                        dt.Columns.AddRange(dr.ItemArray.Where(T => T.ToString() != "").Select(T => new DataColumn(T.ToString())).ToArray());
                    }
                }
                else if (dr.ItemArray.Any(T => T.ToString() != "") && dt.Columns.Count > 0)
                {
                    if (FlowRule.All(T => dr.ItemArray.Contains(T)))
                    {
                        // Once a flow header follows the account rows, the rows under it are not
                        // account data and are skipped until the blank row ends the scan.
                        isFlow = true;
                    }
                    else if (!isFlow)
                    {
                        // Only the cells under the named header cells are kept, so the row fits
                        // the columns.
                        dt.Rows.Add(headerIndexes.Select(hc => dr[hc]).ToArray());
                    }
                }
                else if (dr.ItemArray.All(T => T.ToString() == "") && dt.Columns.Count > 0)
                {
                    // The first fully blank row after the header ends the account table.
                    isFlow = false;
                    break;
                }
            }
            return dt;
        }

        /// <summary>
        /// 获取流水数据
        /// </summary>
        /// <param name="dataTable"></param>
        /// <returns></returns>
        public override DataTable GetFlowData(DataTable dataTable)
        {
            DataTable datatable = new DataTable();
            DataTable dtBase = new DataTable();
            List<string> ls = new List<string>();
            bool isFlow = false;
            string accountName = String.Empty;
            List<int> headerIndexes = new List<int>();
            foreach (DataRow dr in dataTable.Rows)
            {
                if (AccountRule.All(T => dr.ItemArray.Contains(T)))
                {
                    // After an account header, each non-empty row before the flow header
                    // overwrites the account name with its second cell, so the last such row wins.
                    isFlow = true;
                }
                else if (FlowRule.All(T => dr.ItemArray.Contains(T)))
                {
                    // dtBase is renewed after each block, so every block takes the columns of its
                    // own first flow header.
                    if (dtBase.Columns.Count == 0)
                    {
                        headerIndexes = Enumerable.Range(0, dr.ItemArray.Length).Where(hc => dr[hc].ToString() != "").ToList();
                        dtBase.Columns.AddRange(dr.ItemArray.Where(T => T.ToString() != "").Select(T => new DataColumn(T.ToString())).ToArray());
                    }
                }
                else if (dr.ItemArray.Any(T => T.ToString() != ""))
                {
                    if (dtBase.Columns.Count == 0 && isFlow)
                    {
                        // Reading dr[1] assumes the sheet has at least two columns.
                        accountName = dr[1].ToString();
                    }
                    else if (dtBase.Columns.Count > 0)
                    {
                        // Only the cells under the named header cells are copied, so the row fits
                        // the block's columns.
                        dtBase.Rows.Add(headerIndexes.Select(hc => dr[hc]).ToArray());
                    }
                }
                else if (dr.ItemArray.All(T => T.ToString() == "") && dtBase.Columns.Count > 0)
                {
                    // A blank row closes the block; the account-name column is added with the
                    // current name as its default, which fills that column for the rows already in
                    // the block.
                    dtBase.Columns.Add(new DataColumn("账户名称") { DefaultValue = accountName });
                    // Merge matches columns by name, so blocks with the same header stack into one
                    // table, and new column names are added.
                    datatable.Merge(dtBase);
                    dtBase = new DataTable();
                    // Clearing isFlow means the next name is read only after another account
                    // header.
                    isFlow = false;
                }
            }
            // The block still open when the rows end is tagged and merged in the same way.
            dtBase.Columns.Add(new DataColumn("账户名称") { DefaultValue = accountName });
            datatable.Merge(dtBase);
            return datatable;
        }

        /// <summary>
        /// 获取表头索引
        /// </summary>
        /// <param name="rule"></param>
        /// <param name="dataTable"></param>
        /// <returns></returns>
        public override bool GetTableHeaderIndex(TableHeaderExtractRule rule, DataTable dataTable, ref TableHeaderIndex headerIndex, ref bool isFlowData)
        {
            List<string> headers = new List<string>();
            // A rule whose text contains 对方 is handled as a flow rule; any other rule is handled
            // as an account rule.
            if (rule.Rule.Contains("对方"))
            {
                //流水
                headers = new List<string>();
                // The whole flow parse runs here just to obtain its column names.
                foreach (var header in GetFlowData(dataTable).Columns)
                {
                    headers.Add(header.ToString());
                }
                isFlowData = true;
                return GetTableHeaderIndex(rule, dataTable.TableName, headers, ref headerIndex);
            }
            else
            {
                //账户
                foreach (var header in (GetAccountData(dataTable).Columns))
                {
                    headers.Add(header.ToString());
                }
                isFlowData = false;
                return GetTableHeaderIndex(rule, dataTable.TableName, headers, ref headerIndex);
            }
        }
    }
}
