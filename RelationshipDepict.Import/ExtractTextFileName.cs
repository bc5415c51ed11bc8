/*
 * Text counterpart of the Excel file-name rule. Input maps each line number to its raw line, which
 * is split on Separators and tidied by CSVReader.ArrangeContent before the regex tests. Check and
 * GetFlowData share the account and header rules split from ContentRule. They also share the
 * Account that Check takes from the file name, so Check must run first for rows to carry that
 * account. GetTableHeaderIndex separately decides whether a header list satisfies a
 * TableHeaderExtractRule.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace RelationshipDepict.Import
{
    public class ExtractTextFileName: BaseTextRule, ICsvRule
    {
        public string FileName
        {
            get; set;
        }
        public virtual int MinMatch { get; set; }
        public virtual string AccountColName {
            get;
        }
        public virtual string FileNameRule
        {
            get; set;
        }
        public string[] Separators { get; set; }
        private string contentRule;
        public virtual string ContentRule
        {
            get
            {
                return contentRule;
            }
            set
            {
                contentRule = value;
                SetContentRule();
            }
        }

        public void SetContentRule()
        {
            List<string> rules = ImportHelper.GetAccurateRules(ContentRule);
            AccountRule = rules[0];
            rules.RemoveAt(0);
            NoAccountRules = rules;
        }
        private String Account;
        private string AccountRule;
        private List<string> NoAccountRules;
        public bool Check(Dictionary<int, string> data)
        {
            List<string> header;
            bool accountFlag = false;
            bool headerFlag = false;
            if (string.IsNullOrEmpty(FileName))
            {
                return false;
            }
            Match match = Regex.Match(Path.GetFileName(FileName), FileNameRule);
            if (!match.Success)
            {
                return false;
            }
            Account = match.Value;

            // Scanning stops with false at the first key above 100; the keys are used as given,
            // not counted.
            foreach (KeyValuePair<int, string> i in data)
            {
                if (i.Key > 100)
                {
                    return false;
                }
                string[] s = i.Value.Split(Separators, StringSplitOptions.None);
                header = CSVReader.ArrangeContent(s);
                // The line number is added as an extra cell, so it is tested against the rules
                // along with the content.
                header.Insert(0, i.Key.ToString());
                if (!accountFlag)
                {
                    accountFlag = header.Any(T => Regex.IsMatch(T ?? "", AccountRule, RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace));
                }
                if (!headerFlag)
                {
                    headerFlag = NoAccountRules.Count(R => header.Any(T => Regex.IsMatch(T ?? "", R, RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace))) >= (MinMatch - 1);
                }
                if ((!accountFlag) & headerFlag)
                {
                    return true;
                }
            }

            return (!accountFlag) & headerFlag;
        }

        public override DataTable GetFlowData(Dictionary<int, string> data)
        {
            List<string> headers;
            DataTable csvTable = new DataTable();
            string[] s;
            bool columnFlag = false;
            int count = 0;
            foreach (KeyValuePair<int, string> i in data)
            {
                s = i.Value.Split(Separators, StringSplitOptions.None);
                headers = CSVReader.ArrangeContent(s);
                // A matching line rebuilds the columns: first a column named "0", then the line's
                // cells, with AccountColName inserted at position 1 if no header cell has that
                // name. count records the resulting width.
                if (NoAccountRules.Count(R => headers.Any(T => Regex.IsMatch(T ?? "", R, RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace))) >= (MinMatch - 1))
                {
                    csvTable.Columns.Clear();
                    headers.Insert(0, 0.ToString());
                    csvTable.Columns.AddRange(headers.Select(T => new DataColumn(T.ToString())).ToArray());
                    
                    if (!csvTable.Columns.Contains(AccountColName))
                    {
                        DataColumn dc = new DataColumn(AccountColName, typeof(string));
                        csvTable.Columns.Add(dc);
                        dc.SetOrdinal(1);
                    }
                    count = csvTable.Columns.Count;
                    
                    columnFlag = true;
                }
                else if(columnFlag)
                {
                    // Lines whose cells are all empty, and lines before the first header, are
                    // skipped.
                    if (headers.Any(a => (a ?? "") != ""))
                    {
                        headers.Insert(0, Account);
                        headers.Insert(0, i.Key.ToString());
                        csvTable.Rows.Add(headers.Take(count).ToArray());
                    }
                    
                }
                
            }
            return csvTable;
        }
        public override bool GetTableHeaderIndex(TableHeaderExtractRule rule, string sheetName, List<string> header,
           ref TableHeaderIndex headerIndex)
        {
            // A missing index, or one whose Header is empty, is replaced by a fallback at row 0
            // with IsRule false; a null Header is kept as it is.
            if (headerIndex == null || headerIndex.Header?.Count == 0)
            {
                headerIndex = new TableHeaderIndex
                {
                    Header = ImportHelper.GetTableHeaders(header),
                    RowIndex = 0,
                    IsRule = false,
                    SheetName = sheetName
                };
            }
            // Counts the rules from rule.Rule that match at least one header cell. Example: six
            // rules with MatchCount 4 and four matching give an index with IsRule true and a true
            // result; with three matching, false is returned and any fallback is kept.
            if (ImportHelper.GetAccurateRules(rule.Rule).Count(R => header.Exists(T => Regex.IsMatch(T, R, RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace))) >= rule.MatchCount)
            {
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
