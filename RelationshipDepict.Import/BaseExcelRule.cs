/*
 * Gives the Excel rules their shared defaults and their header matching. A sheet is first reduced
 * to its account columns and then to its transaction columns, and whichever column list satisfies
 * the extraction rule fills the header index.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;

namespace RelationshipDepict.Import
{
    public abstract class BaseExcelRule
    {
        /// <summary>
        /// With these defaults the sheet itself stands as its transaction table and the user and
        /// account tables are empty. A subclass that overrides nothing therefore matches only
        /// against the sheet's own column names.
        /// </summary>
        public virtual DataTable GetFlowData(DataTable dataTable)
        {
            return dataTable;
        }

        public virtual DataTable GetUserTable(DataTable dataTable)
        {
            return new DataTable();
        }

        public virtual DataTable GetAccountData(DataTable dataTable)
        {
            return new DataTable();
        }

        /// <summary>
        /// Tries the account columns first and stops with isFlowData false on a match. Otherwise it
        /// tries the transaction columns and sets isFlowData only if those match.
        /// </summary>
        public virtual bool GetTableHeaderIndex(TableHeaderExtractRule rule, DataTable dataTable, ref TableHeaderIndex headerIndex, ref bool isFlowData)
        {
            DataTable accountData = GetAccountData(dataTable);
            List<string> list = new List<string>();
            foreach (object column in accountData.Columns)
            {
                list.Add(column.ToString());
            }

            if (GetTableHeaderIndex(rule, dataTable.TableName, list, ref headerIndex))
            {
                isFlowData = false;
                return true;
            }

            list = new List<string>();
            DataTable flowData = GetFlowData(dataTable);
            foreach (object column2 in flowData.Columns)
            {
                list.Add(column2.ToString());
            }

            // headerIndex.Header is filled from the transaction columns before the match, so it
            // keeps them even when the match fails.
            headerIndex.Header = ImportHelper.GetTableHeaders(list);
            isFlowData = false;
            bool num = GetTableHeaderIndex(rule, dataTable.TableName, list, ref headerIndex);
            if (num)
            {
                isFlowData = true;
            }

            return num;
        }

        /// <summary>
        /// Counts the patterns from GetAccurateRules that match at least one column name, ignoring
        /// case and whitespace in the pattern. Succeeds when the count reaches rule.MatchCount.
        /// </summary>
        public virtual bool GetTableHeaderIndex(TableHeaderExtractRule rule, string sheetName, List<string> header,
            ref TableHeaderIndex headerIndex)
        {
            if (ImportHelper.GetAccurateRules(rule.Rule).Count(R => header.Exists(T => Regex.IsMatch(T, R, RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace))) >= rule.MatchCount)
            {
                // The caller's list gains a leading "0" before the headers are built, and the
                // header row index is always 0.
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
    }
}
