/*
 * Parses another bank's spreadsheet, where account details appear as label rows with the value in
 * the second cell, followed by flow tables. Check needs, within the first 100 rows, a cell
 * containing the account-code label and a row holding every flow label exactly. GetAccountData
 * turns the label rows before the first flow header into a one-row table with one column per
 * label. GetFlowData gathers flow rows block by block and uses SetBlockValue to tag them with the
 * latest label values through column defaults.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace RelationshipDepict.Import
{
    /// <summary>
    /// 解析兴业银行excel文件，为了解析结果文件
    /// </summary>
    public class XYBankExcelRule : BaseExcelRule, IExcelRule
    {
        private static string AccountRule = "账户代号";
        private static string CustomRule = "客户代号";
        private static string AccountNameRule = "账户名称";
        private static string CardNoRule = "证件号码";
        private static string OpenDateRule = "开户日期";

        /// <summary>
        /// 流水表头
        /// </summary>
        private static List<string> FlowRule = new List<string>() {   "交易日期" ,"交易时间" ,"交易金额", "账户余额" ,"借贷" ,"现转" ,"对方账号" ,"对方户名"
            ,"对方行名" ,"柜员流水号" ,"交易机构" ,"摘要说明" ,"用途" ,"备注"  };

        /// <summary>
        /// 检查数据是否符合此自定义规则
        /// </summary>
        /// <param name="dataTable"></param>
        /// <returns></returns>
        public bool Check(DataTable dataTable)
        {
            bool aOK = false;
            bool fOK = false;
            bool FOK = false;
            for (int i = 0; i < 100; ++i)
            {
                if (i >= dataTable.Rows.Count)
                {
                    return false;
                }
                if (!aOK)
                {
                    // Account labels match as substrings of a cell, whereas flow labels must equal
                    // whole cells.
                    aOK = dataTable.Rows[i].ItemArray.Any(T => T.ToString().Contains(AccountRule));
                }
                if (!fOK)
                {
                    fOK = dataTable.Rows[i].ItemArray.Any(T => T.ToString().Contains(AccountNameRule));
                }
                if (!FOK)
                {
                    FOK = FlowRule.All(T => dataTable.Rows[i].ItemArray.Contains(T));
                }
                // Both checks must have latched; running out of rows before that gives false.
                if (aOK && FOK)
                {
                    return true;
                }
            }
            return aOK && FOK;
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
            foreach (DataRow dr in dataTable.Rows)
            {
                // The labels are tested in this order, so a row matching several counts only for
                // the first. The value is always read from the row's second cell.
                if (dr.ItemArray.Any(T => T.ToString().Contains(AccountRule)))
                {
                    string accountNum = string.Empty;
                    accountNum = dr.ItemArray[1].ToString();
                    // A second row with the same label would add a duplicate column name, which
                    // DataColumnCollection rejects with an exception.
                    dt.Columns.Add(new DataColumn(AccountRule));
                    ls.Add(accountNum);
                }
                else if (dr.ItemArray.Any(T => T.ToString().Contains(CustomRule)))
                {
                    string customNum = string.Empty;
                    customNum = dr.ItemArray[1].ToString();
                    dt.Columns.Add(new DataColumn(CustomRule));
                    ls.Add(customNum);
                }
                else if (dr.ItemArray.Any(T => T.ToString().Contains(AccountNameRule)))
                {
                    string name = string.Empty;
                    name = dr.ItemArray[1].ToString();
                    dt.Columns.Add(new DataColumn(AccountNameRule));
                    ls.Add(name);
                }
                else if (dr.ItemArray.Any(T => T.ToString().Contains(OpenDateRule)))
                {
                    string openDate = string.Empty;
                    openDate = dr.ItemArray[1].ToString();
                    dt.Columns.Add(new DataColumn(OpenDateRule));
                    ls.Add(openDate);
                }
                else if (dr.ItemArray.Any(T => T.ToString().Contains(CardNoRule)))
                {
                    string cardNo = string.Empty;
                    cardNo = dr.ItemArray[1].ToString();
                    dt.Columns.Add(new DataColumn(CardNoRule));
                    ls.Add(cardNo);
                }
                else if (FlowRule.All(T => dr.ItemArray.Contains(T)))
                {
                    // The flow header ends the account section, so label rows below it are not
                    // read.
                    break;
                }
            }
            // Values were gathered in the same order as the columns, so each value lands under its
            // label.
            dt.Rows.Add(ls.ToArray());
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
            List<int> headerIndexes = new List<int>();

            foreach (DataRow dr in dataTable.Rows)
            {
                if (dr.ItemArray.Any(T => T.ToString().Contains(AccountRule)))
                {
                    // A row that also mentions 发生额 is not taken as an account label and falls
                    // through to the checks below.
                    if (!dr.ItemArray.Any(T => T.ToString().Contains("发生额")))
                    {
                        string accountNum = string.Empty;
                        accountNum = dr.ItemArray[1].ToString();
                        // Each label value becomes the default of its result column; the block's
                        // flow rows take it when they are merged.
                        datatable.Merge(dtBase);
                        dtBase = new DataTable();
                        // The value is set after the merge, so rows merged before it keep the
                        // previous account.
                        SetBlockValue(datatable, AccountRule, accountNum);
                        continue;
                    }
                }

                // Any row with a cell containing 客户号 is skipped entirely.
                if (!dr.ItemArray.Any(T => T.ToString().Contains("客户号")))
                {
                    if (dr.ItemArray.Any(T => T.ToString().Contains(AccountNameRule)))
                    {
                        string name = string.Empty;
                        name = dr.ItemArray[1].ToString();
                        // Here, unlike the account label, the value is set before merging, so rows
                        // gathered since the last merge take this name.
                        SetBlockValue(datatable, AccountNameRule, name);
                        datatable.Merge(dtBase);
                        dtBase = new DataTable();
                    }
                    else if (dr.ItemArray.Any(T => T.ToString().Contains(CardNoRule)))
                    {
                        string cardNo = string.Empty;
                        cardNo = dr.ItemArray[1].ToString();
                        // Set before the merge, so the pending rows take this ID number.
                        SetBlockValue(datatable, CardNoRule, cardNo);
                        datatable.Merge(dtBase);
                        dtBase = new DataTable();
                    }
                    else if (dr.ItemArray.Any(T => T.ToString().Contains(OpenDateRule)))
                    {
                        string openCate = string.Empty;
                        openCate = dr.ItemArray[1].ToString();
                        // Also set before the merge, so the pending rows take this opening date.
                        SetBlockValue(datatable, OpenDateRule, openCate);
                        datatable.Merge(dtBase);
                        dtBase = new DataTable();
                    }
                    else if (FlowRule.All(T => dr.ItemArray.Contains(T)))
                    {
                        // dtBase is renewed at each label row, so the header that follows starts a
                        // fresh block's columns.
                        headerIndexes = Enumerable.Range(0, dr.ItemArray.Length).Where(hc => dr[hc].ToString() != "").ToList();
                        dtBase.Columns.AddRange(dr.ItemArray.Where(T => T.ToString() != "").Select(T => new DataColumn(T.ToString())).ToArray());
                    }
                    else if (dr.ItemArray.Any(T => T.ToString() != "") && dtBase.Columns.Count > 0)
                    {
                        // Rows before any flow header are skipped, since dtBase has no columns
                        // yet.
                        dtBase.Rows.Add(headerIndexes.Select(hc => dr[hc]).ToArray());
                    }
                }
            }
            // The last block is merged with whichever label values are current.
            datatable.Merge(dtBase);
            return datatable;
        }

        /// <summary>
        /// Sets the value a label gives the flow rows of its block: the default of its column in
        /// the result, which Merge does not change once the column exists.
        /// </summary>
        private static void SetBlockValue(DataTable table, string column, string value)
        {
            // Once the column exists only its default changes, so rows already in the table keep
            // their earlier value; a newly added column fills the existing rows with this value.
            if (table.Columns.Contains(column))
                table.Columns[column].DefaultValue = value;
            else
                table.Columns.Add(new DataColumn(column) { DefaultValue = value });
        }
    }
}
