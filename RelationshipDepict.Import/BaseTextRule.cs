/*
 * Base for text-based import rules: subclasses turn numbered text lines into account, flow or user
 * tables, and header detection tries the account table before the flow table. A table matches when
 * at least MatchCount accurate patterns each match some column name, ignoring case and whitespace
 * inside the patterns.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Text.RegularExpressions;

namespace RelationshipDepict.Import
{
    public abstract class BaseTextRule
    {
        /// <summary>
        /// An unoverridden getter returns an empty table, which matches only when MatchCount is
        /// zero or less.
        /// </summary>
        public virtual DataTable GetFlowData(Dictionary<int, string> data)
        {
            return new DataTable();
        }
        public virtual DataTable GetUserTable(Dictionary<int, string> data)
        {
            return new DataTable();
        }
        public virtual DataTable GetAccountData(Dictionary<int, string> data)
        {
            return new DataTable();
        }
        public virtual bool GetTableHeaderIndex(TableHeaderExtractRule rule, Dictionary<int, string> data, ref TableHeaderIndex headerIndex, ref bool isFlowData)
        {
            var table = GetAccountData(data);
            var list = new List<string>();
            foreach (var item in table.Columns)
            {
                list.Add(item.ToString());
            }
            // isFlowData reports which getter produced the match, so the caller can later read
            // that same table.
            if (GetTableHeaderIndex(rule, table.TableName, list, ref headerIndex))
            {
                isFlowData = false;
                return true;
            }
            list = new List<string>();
            table = GetFlowData(data);
            foreach (var item in table.Columns)
            {
                list.Add(item.ToString());
            }
            isFlowData = true;
            return GetTableHeaderIndex(rule, table.TableName, list, ref headerIndex);
        }
        public virtual bool GetTableHeaderIndex(TableHeaderExtractRule rule, string sheetName, List<string> header, ref TableHeaderIndex headerIndex)
        {
            List<string> accurateRules = ImportHelper.GetAccurateRules(rule.Rule);
            if (accurateRules.Count((R) => header.Exists(T => Regex.IsMatch(T, R, RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace))) >= rule.MatchCount)
            {
                // Header names come from column names, not from a sheet row, hence RowIndex 0; the
                // leading "0" fills the slot of the row-number column.
                header.Insert(0, 0.ToString());
                headerIndex = new TableHeaderIndex()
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
