/*
 * Recognizes a sheet whose first 100 rows hold one row containing every UserRule label and one row
 * whose cells equal every FlowRule header, then turns it into a flat transaction table.
 * GetFlowData takes the first header row as the column set, reads the 户名 and 账号 values from text
 * rows before it, and appends them as two columns that every row shares. GetTableHeaderIndex tries
 * the account table's column names first and then the flow table's, and builds a header index from
 * the first list that satisfies the rule.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;

namespace RelationshipDepict.Import
{
    public class HBNSTextRule : IExcelRule
    {
        /// <summary>
        /// Each label is matched as a substring of some cell, and all four must be found in the
        /// same row.
        /// </summary>
        static List<string> UserRule = new List<string> { "户名", "账号", "查询行行名", "查询员代码" };

        /// <summary>
        /// Each header must equal a whole cell of one row, because ItemArray.Contains compares cell
        /// objects with these strings; padded or merged header text does not match.
        /// </summary>
        static List<string> FlowRule = new List<string> { "交易日期", "交易金额", "余额", "交易行", "柜员号", "传票号", "对方账号", "对方账户名称", "对方开户行名称", "交易来源", "附言" };

        public bool Check(DataTable dataTable)
        {
            bool isUser = false;
            bool isFlow = false;
            // The two marks may come from different rows. Only the first 100 rows are looked at.
            for (int i = 0; i < 100; i++)
            {
                // Passing the last row ends the scan with false. A table of 100 or more rows also
                // ends with false, because any match has already returned true inside the loop.
                if (i >= dataTable.Rows.Count) return false;

                if (!isUser)
                {
                    // FirstOrDefault yields a cell whose text contains the label, or null when no
                    // cell in the row has it.
                    isUser = UserRule.All(T => dataTable.Rows[i].ItemArray.FirstOrDefault(k => k.ToString().Contains(T)) != null);
                }
                if (!isFlow)
                {
                    isFlow = FlowRule.All(T => dataTable.Rows[i].ItemArray.Contains(T));
                }
                if (isUser && isFlow) return true;
            }
            return isUser && isFlow;
        }
        /// <summary>
        /// Always returns an empty table, so this format yields no separate user table.
        /// </summary>
        public DataTable GetUserTable(DataTable dataTable)
        {
            return new DataTable();
        }

        /// <summary>
        /// Rows are visited in order. A FlowRule header row defines the columns once, rows before
        /// it supply the account holder, and rows after it become data. Later header rows are
        /// skipped, so repeated headers add no data.
        /// </summary>
        public DataTable GetFlowData(DataTable dataTable)
        {
            DataTable resultTable = new DataTable();
            string userAccount = string.Empty;
            string userName = string.Empty;
            List<int> headerCells = new List<int>();
            foreach (DataRow dr in dataTable.Rows)
            {
                if (FlowRule.All(T => dr.ItemArray.Contains(T)))
                {
                    if (resultTable.Columns.Count == 0)
                    {
                        // Empty header cells are dropped, and data rows keep only the cells that
                        // sit under non-empty header cells.
                        headerCells = dr.ItemArray.Select((T, idx) => new { T, idx }).Where(x => x.T.ToString() != "").Select(x => x.idx).ToList();
                        resultTable.Columns.AddRange(headerCells.Select(idx => new DataColumn(dr.ItemArray[idx].ToString())).ToArray());
                    }
                    continue;
                }
                // Rows whose cells all print as empty text are skipped; DBNull cells print as
                // empty, so blank sheet rows land here too.
                if (dr.ItemArray.Any(T => T.ToString() != ""))
                {
                    if (resultTable.Columns.Count == 0)
                    {
                        //解析户名跟账号
                        string rowText = string.Join(" ", dr.ItemArray);
                        // The row's cells are joined with spaces and must carry both
                        // full-width-colon labels. Each \w* capture stops at the first space or
                        // punctuation, so a row joined as '户名：ABC 账号：123' yields ABC and 123. A
                        // later matching row overwrites earlier values.
                        if (Regex.IsMatch(rowText, @"户名：(?<户名>\w*)") && Regex.IsMatch(rowText, @"账号：(?<账号>\w*)"))
                        {
                            userName = Regex.Match(rowText, @"户名：(?<户名>\w*)").Groups[1].Value;
                            userAccount = Regex.Match(rowText, @"账号：(?<户名>\w*)").Groups[1].Value;
                        }
                    }
                    else if (resultTable.Columns.Count > 0)
                    {
                        // Cells are taken from the saved header positions, giving one value per
                        // header column. At this point the table has no 账号 or 账户名称 columns yet.
                        resultTable.Rows.Add(headerCells.Select(idx => dr.ItemArray[idx]).ToArray());
                    }

                }
            }
            // These columns are added after all rows exist. DataTable fills existing rows with a
            // new column's DefaultValue, so every row gets the account and name found before the
            // header.
            resultTable.Columns.Add(new DataColumn("账号") { DefaultValue = userAccount });
            resultTable.Columns.Add(new DataColumn("账户名称") { DefaultValue = userName });
            return resultTable;
        }

        /// <summary>
        /// Always returns an empty table. GetTableHeaderIndex uses its column list, which is
        /// therefore empty.
        /// </summary>
        public DataTable GetAccountData(DataTable dataTable)
        {
            return new DataTable();
        }

        /// <summary>
        /// The account table's column list is empty, so it passes only when rule.MatchCount is zero
        /// or less; otherwise the flow table's column names decide. isFlowData is set to true
        /// before that result is known.
        /// </summary>
        public bool GetTableHeaderIndex(TableHeaderExtractRule rule, DataTable dataTable, ref TableHeaderIndex headerIndex, ref bool isFlowData)
        {
            var firstDataAccount = GetAccountData(dataTable);
            List<string> firstDataAccountHeader = new List<string>();
            foreach (var item in firstDataAccount.Columns)
            {
                firstDataAccountHeader.Add(item.ToString());
            }
            if (GetTableHeaderIndex(rule, dataTable.TableName, firstDataAccountHeader, ref headerIndex))
            {
                isFlowData = false;
                return true;
            }
            var flowData = GetFlowData(dataTable);
            List<string> flowDataHeader = new List<string>();
            foreach (var item in flowData.Columns)
            {
                flowDataHeader.Add(item.ToString());
            }
            isFlowData = true;
            return GetTableHeaderIndex(rule, dataTable.TableName, flowDataHeader, ref headerIndex);
        }

        /// <summary>
        /// Counts the header names that match rule.Rule, ignoring case and pattern whitespace, and
        /// succeeds when the count reaches rule.MatchCount. For example, MatchCount 3 with four
        /// matching names succeeds.
        /// </summary>
        internal bool GetTableHeaderIndex(TableHeaderExtractRule rule, string sheetName, List<string> header, ref TableHeaderIndex headerIndex)
        {
            if (header.Count(T => Regex.IsMatch(T, rule.Rule, RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace)) >= rule.MatchCount)
            {
                // A leading "0" entry is inserted before the names go to
                // ImportHelper.GetTableHeaders. The caller's list is changed in place.
                header.Insert(0, 0.ToString());
                headerIndex = new TableHeaderIndex
                {
                    Header = ImportHelper.GetTableHeaders(header),
                    RowIndex = 0,
                    IsRule = true,
                    SheetName = sheetName
                };
                return true;
            }
            return false;
        }

        /// <summary>
        /// True only for code points strictly between 0x4E00 and 0x9FA5, so both end points give
        /// false.
        /// </summary>
        private bool isChinese(char ch)
        {
            if (ch > 0x4e00 && ch < 0x9fa5)
            {
                return true;
            }
            return false;
        }

    }
}
