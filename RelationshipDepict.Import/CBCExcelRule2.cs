/*
 * Reads a bank statement block by block like the other CBC layout, but with a longer transaction
 * label list and a different way of aligning data cells. Header positions are stored as indexes,
 * and each data row reads the cells at those positions. Summary rows give name, account, card and
 * currency through regexes on the joined cells. These become defaults of four leading columns, so
 * each transaction row carries its block's account data; blocks end at the marker texts and are
 * merged into one table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;

namespace RelationshipDepict.Import
{
    public class CBCExcelRule2 : BaseExcelRule, IExcelRule
    {
        /// <summary>
        /// Groups[1] is the single named group of each pattern. \w* accepts an empty value, and the
        /// captured value ends at the first character that is not a word character, such as a
        /// space.
        /// </summary>
        private string AccountNameRule = "客户名称:(?<账户名称>\\w*)";

        private string AccountRule = "客户账号:(?<账号>\\w*)";

        private string NumberRule = "卡号:(?<卡号>\\w*)";

        private string CurrencyRule = "币别:(?<币种>\\w*)";

        /// <summary>
        /// Closes a block; rows containing either marker are never stored as transactions.
        /// </summary>
        private string MultipleSpLinRule = "根据查询条件";

        private string SingleSpLinRule = "客户名称";

        /// <summary>
        /// Every one of these labels must be an exact cell of the header row, so a header missing
        /// any one of them is not recognised.
        /// </summary>
        private List<string> FlowRules = new List<string>
        {
            "交易日期",
            "交易时间",
            "交易卡号",
            "摘要",
            "借贷方标志",
            "交易金额",
            "账户余额",
            "存期",
            "交易机构名称",
            "对方账号",
            "对方户名",
            "柜员号",
            "交易流水号"
        };

        /// <summary>
        /// Passes when the first 100 rows include a row matching the name, account and currency
        /// patterns and a row holding all FlowRules labels. A sheet that ends earlier without both
        /// gives false.
        /// </summary>
        public bool Check(DataTable dataTable)
        {
            bool flag = false;
            bool flag2 = false;
            for (int i = 0; i < 100; i++)
            {
                if (i >= dataTable.Rows.Count)
                {
                    return false;
                }

                string text = string.Join(" ", dataTable.Rows[i].ItemArray);
                if (!flag)
                {
                    flag = (Regex.IsMatch(text, AccountNameRule) && Regex.IsMatch(text, AccountRule) &&
                            Regex.IsMatch(text, CurrencyRule));
                }

                if (!flag2)
                {
                    flag2 = FlowRules.All((string T) => dataTable.Rows[i].ItemArray.Contains(T));
                }

                if (flag && flag2)
                {
                    return true;
                }
            }

            return flag && flag2;
        }

        /// <summary>
        /// Returns a one-row table from the first summary row. NumberRule is optional, so an
        /// unmatched card gives "".
        /// </summary>
        public override DataTable GetAccountData(DataTable dataTable)
        {
            DataTable dataTable2 = new DataTable();
            new List<string>();
            foreach (DataRow row in dataTable.Rows)
            {
                string text = string.Join(" ", row.ItemArray);
                if (Regex.IsMatch(text, AccountNameRule) && Regex.IsMatch(text, AccountRule) &&
                    Regex.IsMatch(text, CurrencyRule))
                {
                    dataTable2.Columns.Add("账户名称");
                    dataTable2.Columns.Add("账号");
                    dataTable2.Columns.Add("卡号");
                    dataTable2.Columns.Add("币种");
                    DataRow dataRow = dataTable2.NewRow();
                    dataRow[0] = Regex.Match(text, AccountNameRule).Groups[1].Value;
                    dataRow[1] = Regex.Match(text, AccountRule).Groups[1].Value;
                    dataRow[2] = Regex.Match(text, NumberRule).Groups[1].Value;
                    dataRow[3] = Regex.Match(text, CurrencyRule).Groups[1].Value;
                    dataTable2.Rows.Add(dataRow);
                    break;
                }
            }

            return dataTable2;
        }

        /// <summary>
        /// dataTable3 is the open block, and its column count drives the state. 0 means waiting for
        /// a summary row, 4 means waiting for the header row, and above 4 means reading data rows.
        /// </summary>
        public override DataTable GetFlowData(DataTable dataTable)
        {
            DataTable dataTable2 = new DataTable();
            DataTable dataTable3 = new DataTable();
            new List<string>();
            List<int> headerCells = new List<int>();
            foreach (DataRow row in dataTable.Rows)
            {
                string text = string.Join(" ", row.ItemArray);
                if (dataTable3.Columns.Count == 0 && Regex.IsMatch(text, AccountNameRule) &&
                    Regex.IsMatch(text, AccountRule) && Regex.IsMatch(text, CurrencyRule))
                {
                    dataTable3.Columns.Add(new DataColumn("账户名称")
                    {
                        DefaultValue = Regex.Match(text, AccountNameRule).Groups[1].Value
                    });
                    dataTable3.Columns.Add(new DataColumn("账号")
                    {
                        DefaultValue = Regex.Match(text, AccountRule).Groups[1].Value
                    });
                    dataTable3.Columns.Add(new DataColumn("卡号")
                    {
                        DefaultValue = Regex.Match(text, NumberRule).Groups[1].Value
                    });
                    dataTable3.Columns.Add(new DataColumn("币种")
                    {
                        DefaultValue = Regex.Match(text, CurrencyRule).Groups[1].Value
                    });
                }
                else if (FlowRules.All((string T) => row.ItemArray.Contains(T)) && dataTable3.Columns.Count == 4)
                {
                    // Example: header cells ["交易日期", "", "交易时间", ...] give indexes [0, 2, ...],
                    // and only those cells of each data row are read.
                    headerCells = Enumerable.Range(0, row.ItemArray.Length)
                        .Where(n => row.ItemArray[n].ToString() != "").ToList();
                    dataTable3.Columns.AddRange((from T in row.ItemArray
                                                 where T.ToString() != ""
                                                 select new DataColumn(T.ToString())).ToArray());
                }
                else if (row.ItemArray.Any((object T) => T.ToString() != "") && dataTable3.Columns.Count > 4 &&
                         !Regex.IsMatch(text, MultipleSpLinRule) && !Regex.IsMatch(text, SingleSpLinRule))
                {
                    // NewRow has already filled the four defaults that Take(4) keeps. A data row
                    // shorter than the header gives null for the missing positions.
                    DataRow dataRow = dataTable3.NewRow();
                    // The first four cells keep the account defaults and the sheet cells under
                    // non-empty headers follow, cut to the column count.
                    dataRow.ItemArray = dataRow.ItemArray.Take(4)
                        .Concat(headerCells.Select(n => n < row.ItemArray.Length ? row.ItemArray[n] : null))
                        .Take(dataTable3.Columns.Count)
                        .ToArray();
                    dataTable3.Rows.Add(dataRow);
                }
                else if (Regex.IsMatch(text, MultipleSpLinRule) && dataTable3.Columns.Count > 0)
                {
                    // Closes the block at the multiple-query marker. Rows up to the next summary
                    // row are ignored because dataTable3 has no columns.
                    dataTable2.Merge(dataTable3);
                    dataTable3 = new DataTable();
                }
                else if (Regex.IsMatch(text, SingleSpLinRule) && dataTable3.Columns.Count > 0 &&
                         Regex.IsMatch(text, AccountNameRule) && Regex.IsMatch(text, AccountRule) &&
                         Regex.IsMatch(text, CurrencyRule))
                {
                    // A new summary row inside an open block closes it and opens the next one with
                    // its own defaults. headerCells stays as it is until the next header row
                    // replaces it.
                    dataTable2.Merge(dataTable3);
                    dataTable3 = new DataTable();
                    dataTable3.Columns.Add(new DataColumn("账户名称")
                    {
                        DefaultValue = Regex.Match(text, AccountNameRule).Groups[1].Value
                    });
                    dataTable3.Columns.Add(new DataColumn("账号")
                    {
                        DefaultValue = Regex.Match(text, AccountRule).Groups[1].Value
                    });
                    dataTable3.Columns.Add(new DataColumn("卡号")
                    {
                        DefaultValue = Regex.Match(text, NumberRule).Groups[1].Value
                    });
                    dataTable3.Columns.Add(new DataColumn("币种")
                    {
                        DefaultValue = Regex.Match(text, CurrencyRule).Groups[1].Value
                    });
                }
            }

            // Merges the last block. Merge matches columns by name, so all blocks fill the same
            // columns, and a sheet with no blocks gives a table with no columns.
            dataTable2.Merge(dataTable3);
            return dataTable2;
        }

        /// <summary>
        /// Matches the rule against the merged transaction columns only and reports the result as
        /// isFlowData.
        /// </summary>
        public override bool GetTableHeaderIndex(TableHeaderExtractRule rule, DataTable dataTable, ref TableHeaderIndex headerIndex,
            ref bool isFlowData)
        {
            DataTable flowData = GetFlowData(dataTable);
            List<string> list = new List<string>();
            list = new List<string>();
            foreach (object column in flowData.Columns)
            {
                list.Add(column.ToString());
            }

            isFlowData = GetTableHeaderIndex(rule, dataTable.TableName, list, ref headerIndex);
            return isFlowData;
        }
    }
}
