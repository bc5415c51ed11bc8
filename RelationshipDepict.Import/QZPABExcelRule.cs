/*
 * Recognises a statement sheet by two label rows and turns it into tables. Check looks in the
 * first 100 rows for a row holding both account labels and a row holding every flow header cell.
 * GetFlowData reads account details from labelled rows at fixed cell positions and copies rows
 * after each header; a fully blank row closes a block, which gets the details as extra columns and
 * is merged into the result. GetAccountData reads the same labelled rows up to the first blank row
 * and returns them as one row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace RelationshipDepict.Import
{
    public class QZPABExcelRule : BaseExcelRule, IExcelRule
    {
        /// <summary>
        /// ItemArray.Contains compares whole cell values, so a cell must equal each entry exactly,
        /// including the leading space of the second; a label inside a longer cell does not match.
        /// </summary>
        private static List<string> AccountRule = new List<string>() { "账号：", " 户名：" };
        private static List<string> FlowRule = new List<string>() { "序号", "交易日期", "交易时间", "交易网点", "起息日", "摘要", "借方发生额", "贷方发生额", "账户余额", "交易对方账号", "交易对方户名", "交易对方行名称", "业务流水号", "备注"};

        public bool Check(DataTable dataTable)
        {
            var matchFlowStart = false;
            var matchAccountStart = false;
            // The two kinds of row may come in either order and on different rows, and each flag
            // stays true once set; running out of rows first returns false.
            for (var i = 0; i < 100; ++i)
            {
                if (i >= dataTable.Rows.Count)
                {
                    return false;
                }
                if (!matchFlowStart)
                {
                    matchFlowStart = AccountRule.All(T => dataTable.Rows[i].ItemArray.Contains(T));
                }

                if (!matchAccountStart)
                {
                    matchAccountStart = FlowRule.All(T => dataTable.Rows[i].ItemArray.Contains(T));
                }

                if (matchFlowStart && matchAccountStart)
                {
                    return true;
                }
            }
            return (matchFlowStart && matchAccountStart);
        }

        public override DataTable GetFlowData(DataTable dataTable)
        {
            DataTable result = new DataTable();
            DataTable temp = new DataTable();

            string account = string.Empty;
            string name = string.Empty;
            string card = string.Empty;
            string coin = string.Empty;
            string bank = string.Empty;

            List<string> accountRow = new List<string>() { "账号：", " 户名：" };
            List<string> cardRow = new List<string>() { "卡号：", "存款类型：" };
            List<string> bankRow = new List<string>() { "开户网点：", "打印网点：" };
            List<string> coinRow = new List<string>() { "打印日期：", "币种：" };

            List<int> headerIndexes = new List<int>();
            // Details are kept across blocks, so a block with no label rows of its own takes the
            // values set for an earlier one.
            foreach (DataRow dr in dataTable.Rows)
            {


                if (FlowRule.All(T => dr.ItemArray.Contains(T)))
                {
                    // Only the first header row of a block sets the columns; a repeated header
                    // inside it is skipped rather than copied.
                    if (temp.Columns.Count == 0)
                    {
                        // headerIndexes keeps the positions of non-blank header cells, so data
                        // rows are read from the same positions and line up with the columns added
                        // next.
                        headerIndexes = Enumerable.Range(0, dr.ItemArray.Length).Where(hc => dr[hc].ToString() != "").ToList();
                        temp.Columns.AddRange(dr.ItemArray.Where(T => T.ToString() != "").Select(T => new DataColumn(T.ToString())).ToArray());
                    }
                }
                else if (accountRow.All(T => dr.ItemArray.Contains(T)))
                {
                    // The number and holder name sit in the fifth and ninth cells of the label
                    // row.
                    account = dr.ItemArray[4].ToString();
                    name = dr.ItemArray[8].ToString();
                }
                else if (cardRow.All(T => dr.ItemArray.Contains(T)))
                {
                    card = dr.ItemArray[4].ToString();
                }
                else if (bankRow.All(T => dr.ItemArray.Contains(T)))
                {
                    bank = dr.ItemArray[4].ToString();
                }
                else if (coinRow.All(T => dr.ItemArray.Contains(T)))
                {
                    coin = dr.ItemArray[8].ToString();
                }
                else if (dr.ItemArray.All(T => T.ToString() == "") && temp.Columns.Count > 6)
                {
                    // A header gives at least 14 columns, so the more-than-6 test means a header
                    // was seen. Adding a column with a DefaultValue fills that value into the rows
                    // already in temp, so every row of the block gets the current details.
                    temp.Columns.Add(new DataColumn("账号") { DefaultValue = account });
                    temp.Columns.Add(new DataColumn("账户名称") { DefaultValue = name });
                    temp.Columns.Add(new DataColumn("卡号") { DefaultValue = card });
                    temp.Columns.Add(new DataColumn("币种") { DefaultValue = coin });
                    temp.Columns.Add(new DataColumn("开户银行") { DefaultValue = bank });
                    // Merge matches columns by name and adds any the result lacks, so blocks with
                    // the same header stack into the same columns.
                    result.Merge(temp);

                    temp = new DataTable();
                }
                else if (dr.ItemArray.Any(T => T.ToString() != "") && temp.Columns.Count > 6)
                {
                    // Only the cells under the named header cells are taken, so the first cell,
                    // under the header row's blank cell, is dropped.
                    temp.Rows.Add(headerIndexes.Select(hc => dr[hc]).ToArray());
                }
            }
            // The last block, not followed by a blank row, is closed the same way; with no header
            // at all the result still gets the five detail columns and no rows.
            temp.Columns.Add(new DataColumn("账号") { DefaultValue = account });
            temp.Columns.Add(new DataColumn("账户名称") { DefaultValue = name });
            temp.Columns.Add(new DataColumn("卡号") { DefaultValue = card });
            temp.Columns.Add(new DataColumn("币种") { DefaultValue = coin });
            temp.Columns.Add(new DataColumn("开户银行") { DefaultValue = bank });
            result.Merge(temp);
            return result;
        }

        public override DataTable GetAccountData(DataTable dataTable)
        {
            // Always returns exactly one row; details not found stay empty strings.
            DataTable result = new DataTable();

            string account = string.Empty;
            string name = string.Empty;
            string card = string.Empty;
            string coin = string.Empty;
            string bank = string.Empty;
            string product = string.Empty;

            List<string> accountRow = new List<string>() { "账号：", " 户名：" };
            List<string> cardRow = new List<string>() { "卡号：", "存款类型：" };
            List<string> bankRow = new List<string>() { "开户网点：", "打印网点：" };
            List<string> coinRow = new List<string>() { "打印日期：", "币种：" };

            result.Columns.Add("账号", Type.GetType("System.String"));
            result.Columns.Add("账户名称", Type.GetType("System.String"));
            result.Columns.Add("卡号", Type.GetType("System.String"));
            result.Columns.Add("币种", Type.GetType("System.String"));
            result.Columns.Add("开户银行", Type.GetType("System.String"));
            result.Columns.Add("产品类型", Type.GetType("System.String"));
            foreach (DataRow dr in dataTable.Rows)
            {
                if (accountRow.All(T => dr.ItemArray.Contains(T)))
                {
                    account = dr.ItemArray[4].ToString();
                    name = dr.ItemArray[8].ToString();
                }
                else if (cardRow.All(T => dr.ItemArray.Contains(T)))
                {
                    card = dr.ItemArray[4].ToString();
                    // Unlike GetFlowData, the card label row also yields a product type from its
                    // ninth cell.
                    product = dr.ItemArray[8].ToString();
                }
                else if (bankRow.All(T => dr.ItemArray.Contains(T)))
                {
                    bank = dr.ItemArray[4].ToString();
                }
                else if (coinRow.All(T => dr.ItemArray.Contains(T)))
                {
                    coin = dr.ItemArray[8].ToString();
                }
                else if (dr.ItemArray.All(T => T.ToString() == ""))
                {
                    // Reading stops at the first fully blank row, so a blank first row leaves
                    // every field empty.
                    break;
                }
            }
            result.Rows.Add(new[] { account, name, card, coin, bank, product });
            return result;
        }
    }
}
