/*
 * Recognizes an Excel sheet whose account number comes from the file name rather than from a
 * column, and adds that account as the first column. Setting ContentRule splits it into one
 * account rule and the other header rules. Check needs FileName to match FileNameRule, and stores
 * the match in Account. It also needs a header row that matches enough of the other rules before
 * any row matches the account rule. GetFlowData then builds the result from Account and the same
 * header test.
 */
using RelationshipDepict.Dto;
using RelationshipDepict.Import;
using RelationshipDepict.Import.ServiceProxy;
using RelationshipDepict.Import.View;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;

namespace RelationshipDepict.Import
{
    public class ExtractExcelFileName : BaseExcelRule, IExcelRule
    {


        public string FileName
        {
            get; set;
        }
        /// <summary>
        /// Header rows need MinMatch - 1 of the non-account rules. Example: MinMatch 5 with eight
        /// other rules accepts a row that matches any four.
        /// </summary>
        public virtual int MinMatch { get; set; }
        public virtual string AccountColName
        {
            get; 
        }
        public virtual string FileNameRule
        {
            get; set;
        }
        private string contentRule { get; set; }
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

        /// <summary>
        /// The first rule from GetAccurateRules becomes the account rule and the rest become header
        /// rules; an empty list makes rules[0] throw.
        /// </summary>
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
        public bool Check(DataTable dataTable)
        {
            bool accountFlag = false;
            bool headerFlag = false;
            if (string.IsNullOrEmpty(FileName))
            {
                return false;
            }
            // Only the name part of the path is matched, and the first match becomes Account.
            Match match = Regex.Match(Path.GetFileName(FileName), FileNameRule);
            if (!match.Success)
            {
                return false;
            }
            Account = match.Value;
            for (int i = 0; i < 100; i++)
            {
                if (i >= dataTable.Rows.Count)
                {
                    return false;
                }
                if (!accountFlag)
                {
                    //匹配表头
                    accountFlag = dataTable.Rows[i].ItemArray.Any(T => Regex.IsMatch(T?.ToString()??"", AccountRule, RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace));
                }
                if (!headerFlag)
                {
                    headerFlag = NoAccountRules.Count(R=> dataTable.Rows[i].ItemArray.Any(T => Regex.IsMatch(T?.ToString() ?? "", R, RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace))) >= (MinMatch-1);
                }
                // Returns true at the first header row if no row up to and including it matched
                // the account rule; once the account rule matches, the sheet is refused.
                if ((!accountFlag) & headerFlag)
                {
                    return true;
                }
            }
            return (!accountFlag) & headerFlag;
        }


        public override DataTable GetFlowData(DataTable dataTable)
        {
  
            DataTable flowTable =dataTable.Copy();
            DataTable resultFlowData = dataTable.Clone();
            if (!resultFlowData.Columns.Contains(AccountColName))
            {
                DataColumn dc = new DataColumn(AccountColName, typeof(string));
                resultFlowData.Columns.Add(dc);
                dc.SetOrdinal(0);
            }
            // The copy gets the account column at position 0 with Account as its default, so every
            // copied row starts with the account taken from the file name.
            if (!flowTable.Columns.Contains(AccountColName))
            {
                DataColumn dc = new DataColumn(AccountColName, typeof(string)) { DefaultValue= Account };
                flowTable.Columns.Add(dc);
                dc.SetOrdinal(0);
            }
            bool columnFlag = false;
            foreach (DataRow dr in flowTable.Rows)
            {
                if (NoAccountRules.Count(R=> dr.ItemArray.Any(T => Regex.IsMatch(T?.ToString() ?? "", R, RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace))) >= (MinMatch - 1))
                {
                    // The header row's first cell is overwritten so that the account column is
                    // named AccountColName. Rows before the first header are dropped, and each
                    // later header row rebuilds the columns.
                    dr[0] = AccountColName;
                    resultFlowData.Columns.Clear();
                    // Blank header cells keep their place and get a default column name, so data
                    // rows line up with the columns.
                    resultFlowData.Columns.AddRange(dr.ItemArray.Select(T => new DataColumn(T.ToString())).ToArray());
                    columnFlag = true;
                }
                else if(columnFlag)
                {
                    if (dr.ItemArray.Any(a => (a?.ToString() ?? "") != ""))
                    {
                        resultFlowData.Rows.Add(dr.ItemArray);
                    }
                }

            }
            return resultFlowData;
        }

        /// <summary>
        /// headerIndex must be non-null, since its Header is set before the base call.
        /// </summary>
        public override bool GetTableHeaderIndex(TableHeaderExtractRule rule, string sheetName, List<string> header,
            ref TableHeaderIndex headerIndex)
        {
            headerIndex.Header = ImportHelper.GetTableHeaders(header);
            return base.GetTableHeaderIndex(rule, sheetName, header, ref headerIndex);
        }

    }
}
