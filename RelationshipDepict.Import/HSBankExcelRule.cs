/*
 * Recognises and parses a bank statement sheet that has single-cell "label:value" account rows
 * above a transaction table whose header row holds every name in FlowRule. Check looks for both
 * parts within the first 100 rows. GetAccountData turns the label rows before the header into a
 * one-row table, one column per label found, and stops at the header. GetFlowData reads the same
 * labels as column default values, then collects the rows under the header into columns named by
 * the non-empty header cells and merges everything into one table. Both parsers test each row
 * against the labels in the same order, so a row goes to the first label it contains.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace RelationshipDepict.Import
{
    /// <summary>
    /// 华商银行规则
    /// </summary>
    public class HSBankExcelRule : BaseExcelRule, IExcelRule
    {
        #region 字段和属性
        /// <summary>
        /// 账号 判断规则
        /// </summary>
        private static string AccountRule = "账号";
        /// <summary>
        /// 开户机构 判断规则
        /// </summary>
        private static string BankNameRule = "开户机构";
        /// <summary>
        /// 账号户名 判断规则
        /// </summary>
        private static string AccountNameRule = "客户名称";
        /// <summary>
        /// 证件类型 判断规则
        /// </summary>
        private static string CardTypeRule = "证件类型";
        /// <summary>
        /// 证件号 判断规则
        /// </summary>
        private static string CardNoRule = "证件号";
        /// <summary>
        /// 电话号码 判断规则
        /// </summary>
        private static string PhoneRule = "电话号码";

        /// <summary>
        /// 流水表格 判断规则
        /// </summary>
        private static List<string> FlowRule = new List<string>
        {
            "交易日期","发生额","借贷","余额","现转","摘要","对方账号","对方户名","对方行名","交易机构"
        };
        #endregion

        /// <summary>
        /// Returns true once some row has a cell containing the account label and some row,
        /// possibly the same one, holds every FlowRule name as a cell value; if the rows run out
        /// first, or 100 rows pass, it returns false.
        /// </summary>
        public bool Check(System.Data.DataTable dataTable)
        {
            var hasaccount = false;
            var hasflow = false;
            for (int i = 0; i < 100; i++)
            {
                // Example: a 30-row sheet that never shows the full header returns false at i = 30
                // instead of reading past the end.
                if (i >= dataTable.Rows.Count) //到100行都没识别完成 返回false
                    return false;
                if (!hasaccount)
                    hasaccount = dataTable.Rows[i].ItemArray.Any(T => T.ToString().Contains(AccountRule));
                // Cells are compared whole, so a header cell with extra spaces fails the test; the
                // header row itself contains "对方账号" and so also satisfies the account test on its
                // own.
                if (!hasflow)
                    hasflow = FlowRule.All(T => dataTable.Rows[i].ItemArray.Contains(T));

                if (hasaccount && hasflow)
                    return true;
            }
            // Reached only after 100 rows without both parts found, so this is always false.
            return hasaccount && hasflow;
        }

        /// <summary>
        /// 获取账号标题
        /// </summary>
        /// <param name="dataTable"></param>
        /// <returns></returns>
        public override DataTable GetAccountData(DataTable dataTable)
        {
            DataTable dtResult = new DataTable();

            // Values stay in step with columns: each branch adds one column and one value, and the
            // final Rows.Add maps them by position.
            var results = new List<string>();
            foreach (DataRow dr in dataTable.Rows)
            {
                //查询账号
                if (dr.ItemArray.Any(T => T.ToString().Contains(AccountRule)))
                {
                    // The transaction header contains "对方账号", so a row that also contains "发生额" is
                    // not treated as the account label row and falls through to the later checks.
                    if (!dr.ItemArray.Any(T => T.ToString().Contains("发生额")))
                    {
                        string r = string.Empty;
                        // The value is always taken from the first cell, after its first ASCII
                        // colon; with no ':' IndexOf gives -1 and the whole cell is kept, e.g.
                        // "账号:6222" gives "6222" but "账号：6222" with a full-width colon is kept
                        // whole.
                        r = dr.ItemArray[0].ToString().Substring(dr.ItemArray[0].ToString().IndexOf(':') + 1);
                        // Two rows with the same label would add a second column of the same name,
                        // which DataColumnCollection rejects with DuplicateNameException.
                        dtResult.Columns.Add(new DataColumn(AccountRule));
                        results.Add(r);
                        continue;
                    }
                }


                //开户机构
                if (dr.ItemArray.Any(T => T.ToString().Contains(BankNameRule)))
                {
                    string r = string.Empty;

                    r = dr.ItemArray[0].ToString().Substring(dr.ItemArray[0].ToString().IndexOf(':') + 1);
                    dtResult.Columns.Add(new DataColumn(BankNameRule));
                    results.Add(r);
                    continue;
                }

                //查询客户号
                if (dr.ItemArray.Any(T => T.ToString().Contains("客户号")))
                {
                    // A customer-number row becomes its own column here, while GetFlowData skips
                    // the same row.
                    string r = string.Empty;
                    r = dr.ItemArray[0].ToString().Substring(dr.ItemArray[0].ToString().IndexOf(':') + 1);
                    dtResult.Columns.Add(new DataColumn("客户号"));
                    results.Add(r);
                    continue;
                }


                ////账户名称
                if (dr.ItemArray.Any(T => T.ToString().Contains(AccountNameRule)))
                {
                    string r = string.Empty;

                    r = dr.ItemArray[0].ToString().Substring(dr.ItemArray[0].ToString().IndexOf(':') + 1);
                    dtResult.Columns.Add(new DataColumn(AccountNameRule));
                    results.Add(r);
                    continue;
                }

                //证件类型
                if (dr.ItemArray.Any(T => T.ToString().Contains(CardTypeRule)))
                {
                    // Neither "证件类型" nor "证件号" contains the other, so this order only matters for
                    // a row holding both labels.
                    string r = string.Empty;

                    r = dr.ItemArray[0].ToString().Substring(dr.ItemArray[0].ToString().IndexOf(':') + 1);
                    dtResult.Columns.Add(new DataColumn(CardTypeRule));
                    results.Add(r);
                    continue;
                }

                //证件号
                if (dr.ItemArray.Any(T => T.ToString().Contains(CardNoRule)))
                {
                    string r = string.Empty;

                    r = dr.ItemArray[0].ToString().Substring(dr.ItemArray[0].ToString().IndexOf(':') + 1);
                    dtResult.Columns.Add(new DataColumn(CardNoRule));
                    results.Add(r);
                    continue;
                }

                //电话号码
                if (dr.ItemArray.Any(T => T.ToString().Contains(PhoneRule)))
                {
                    string r = string.Empty;

                    r = dr.ItemArray[0].ToString().Substring(dr.ItemArray[0].ToString().IndexOf(':') + 1);
                    dtResult.Columns.Add(new DataColumn(PhoneRule));
                    results.Add(r);
                    continue;
                }

                // Stops at the transaction header, so only label rows above it are read and rows
                // after it are never examined.
                if (FlowRule.All(T => dr.ItemArray.Contains(T)))
                    break;
            }
            //将账户信息表格添加如流水表格中
            dtResult.Rows.Add(results.ToArray());
            // If no label row was found, the returned table has no columns.
            return dtResult;
        }

        /// <summary>
        /// 获取流水账户信息
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public override DataTable GetFlowData(DataTable dataTable)
        {
            // dtResult collects the output; dt is a scratch table that holds one label column at a
            // time and, after the last label, the transaction rows.
            DataTable dtResult = new DataTable();
            DataTable dt = new DataTable();
            List<int> headerIndexes = new List<int>();
            foreach (DataRow dr in dataTable.Rows)
            {
                //查询账号
                if (dr.ItemArray.Any(T => T.ToString().Contains(AccountRule)))
                {
                    if (!dr.ItemArray.Any(T => T.ToString().Contains("发生额")))
                    {
                        string r = string.Empty;
                        r = dr.ItemArray[0].ToString().Substring(dr.ItemArray[0].ToString().IndexOf(':') + 1);
                        // The label value is stored as the column's DefaultValue; no row is added,
                        // so the value only appears in rows merged in later.
                        dt.Columns.Add(new DataColumn(AccountRule) { DefaultValue = r });
                        // Merge adds the new column to dtResult, and dt is replaced so the next
                        // label starts from an empty table.
                        dtResult.Merge(dt);
                        dt = new DataTable();
                        continue;
                    }
                }
                //开户机构
                if (dr.ItemArray.Any(T => T.ToString().Contains(BankNameRule)))
                {
                    string r = string.Empty;

                    r = dr.ItemArray[0].ToString().Substring(dr.ItemArray[0].ToString().IndexOf(':') + 1);
                    dt.Columns.Add(new DataColumn(BankNameRule) { DefaultValue = r });
                    dtResult.Merge(dt);
                    dt = new DataTable();
                    continue;
                }

                //查询客户号
                if (dr.ItemArray.Any(T => T.ToString().Contains("客户号")))
                {
                    // Customer-number rows are skipped here, so they never become a column in the
                    // flow output.
                    continue;
                }

                ////账户名称
                if (dr.ItemArray.Any(T => T.ToString().Contains(AccountNameRule)))
                {
                    string r = string.Empty;

                    r = dr.ItemArray[0].ToString().Substring(dr.ItemArray[0].ToString().IndexOf(':') + 1);
                    dt.Columns.Add(new DataColumn(AccountNameRule) { DefaultValue = r });
                    dtResult.Merge(dt);
                    dt = new DataTable();
                    continue;
                }

                //证件类型
                if (dr.ItemArray.Any(T => T.ToString().Contains(CardTypeRule)))
                {
                    string r = string.Empty;

                    r = dr.ItemArray[0].ToString().Substring(dr.ItemArray[0].ToString().IndexOf(':') + 1);
                    dt.Columns.Add(new DataColumn(CardTypeRule) { DefaultValue = r });
                    dtResult.Merge(dt);
                    dt = new DataTable();
                    continue;
                }

                //证件号
                if (dr.ItemArray.Any(T => T.ToString().Contains(CardNoRule)))
                {
                    string r = string.Empty;

                    r = dr.ItemArray[0].ToString().Substring(dr.ItemArray[0].ToString().IndexOf(':') + 1);
                    dt.Columns.Add(new DataColumn(CardNoRule) { DefaultValue = r });
                    dtResult.Merge(dt);
                    dt = new DataTable();
                    continue;
                }

                //电话号码
                if (dr.ItemArray.Any(T => T.ToString().Contains(PhoneRule)))
                {
                    string r = string.Empty;

                    r = dr.ItemArray[0].ToString().Substring(dr.ItemArray[0].ToString().IndexOf(':') + 1);
                    dt.Columns.Add(new DataColumn(PhoneRule) { DefaultValue = r });
                    dtResult.Merge(dt);
                    dt = new DataTable();
                    continue;
                }

                // Unlike GetAccountData, the loop goes on past the header to read the transaction
                // rows; a second header row would add the same column names again and fail.
                if (FlowRule.All(T => dr.ItemArray.Contains(T)))
                {//添加列头信息
                    // Column names come from the non-empty header cells only. Data rows later take
                    // the cells under those header cells.
                    headerIndexes = Enumerable.Range(0, dr.ItemArray.Length).Where(hc => dr[hc].ToString() != "").ToList();
                    // Columns are added in header order and headerIndexes lists their positions in
                    // that same order, so the two stay aligned.
                    dt.Columns.AddRange(dr.ItemArray.Where(T => T.ToString() != "").Select(T => new DataColumn(T.ToString())).ToArray());
                    continue;
                }

                // Blank rows and unmatched rows before the header are dropped. Data rows are
                // tested against the labels above first, so a transaction row with a cell
                // containing, say, "电话号码" is read as a label row instead.
                if (dr.ItemArray.Any(T => T.ToString() != "") && dt.Columns.Count > 0)
                {
                    // Example: header ["交易日期","","发生额"] gives headerIndexes [0,2], so row
                    // ["d","x","5"] is stored as ["d","5"].
                    dt.Rows.Add(headerIndexes.Select(hc => dr[hc]).ToArray());
                }
            }
            // The transaction table is merged last, so its rows land in dtResult next to the label
            // columns added earlier.
            dtResult.Merge(dt);
            return dtResult;
        }
    }
}
