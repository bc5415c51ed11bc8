/*
 * Parses a pipe-delimited text statement that can hold several account sections, each with its own
 * transaction header, into one table. Check looks for the bank title and a header line among the
 * first 100 keyed lines. GetFlowData reads the lines in dictionary order and keeps the latest
 * currency and account details from info lines. Each header line merges the previous section into
 * the result and starts a new one, whose rows get the account details as extra columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Data;

namespace RelationshipDepict.Import
{
    public class CQBOCTextRule : BaseTextRule, ICsvRule
    {
        private static string title = "开户行中国银行";
        public static readonly string[] Separators = new string[] { "|" };
        static List<string> FlowRule = new List<string>()
        {
            "序号"            ,
            "记账日"            ,
            "起息日"            ,
            "交易类型"            ,
        };
        /// <summary>
        /// Groups are read by number; with only named groups, numbering runs from 1 left to right,
        /// so rule2 yields account, name, bank and start date as groups 1 to 4.
        /// </summary>
        static string rule1 = "币种(?<币种>\\w*\\(\\w*\\))账户类型";

        static string rule2 = "账号(?<账号>\\d*)账户名称(?<账户名称>\\w*)开户行(?<开户行>\\w*)起始日期(?<日期>\\w*)第";
        public bool Check(Dictionary<int, string> data)
        {
            var accountBool = false;
            var flowBool = false;
            for (int i = 0; i < 100; i++)
            {
                if (i >= data.Count)
                {
                    return false;
                }

                string rowdata;
                if (data.TryGetValue(i, out rowdata))
                {

                    if (!accountBool)
                    {
                        accountBool = rowdata.Replace(" ", "").Contains(title);
                    }

                    if (!flowBool)
                    {
                        flowBool = FlowRule.All(T => rowdata.Replace(" ", "").Contains(T));

                    }
                    if (accountBool && flowBool)
                    {
                        return true;
                    }
                }

            }
            return accountBool && flowBool;
        }

        public override DataTable GetFlowData(Dictionary<int, string> data)
        {

            List<string> header;
            DataTable template = new DataTable();

            DataTable child = new DataTable();
          
            var childHeader = new List<string>();

            string bankAccount = string.Empty;
            string accountName=string.Empty;
            string currency = string.Empty;
            string openAccount = string.Empty;
            string date = string.Empty;
            foreach (var key in data)
            {


                header = key.Value.Split(Separators, StringSplitOptions.None).ToList();

                if (FlowRule.All(T => header.Select(K => K.Trim()).Contains(T)))
                {
                    if (child.Rows.Count > 0)
                    {
                        template.Merge(child);
                    }
                    child = new DataTable();
                    if (child.Columns.Count == 0)
                    {
                        var addRow = header.Where(T => T.ToString() != "").Select(T =>
                        {
                            return new DataColumn(T.ToString().Replace(" ", ""));
                        }).ToArray();
                        child.Columns.Add(new DataColumn("x"));
                         
                        child.Columns.AddRange(addRow);
                    }
                       
                }
                else if (header.Any(T => T.ToString().Replace("-", "") != ""))
                {
                    // Reached only for lines with some cell that is neither empty nor all dashes.
                    // Spaces are removed from the joined line so the regexes match labels and
                    // values spread over padded cells.
                    var headerStr = string.Join(" ", header).Replace(" ", "");

                    if (Regex.IsMatch(headerStr, rule1))
                    {
                        currency = Regex.Match(headerStr, rule1).Groups[1].Value;
                    }
                    else if (Regex.IsMatch(headerStr, rule2))
                    {

                        var regexMatch = Regex.Match(headerStr, rule2);
                        bankAccount = regexMatch.Groups[1].Value;
                        accountName = regexMatch.Groups[2].Value;
                        openAccount = regexMatch.Groups[3].Value;
                      
                        date = regexMatch.Groups[4].Value;

                    }
                      // && binds before ||. A line with N fields splits into N+2 cells because of
                      // the leading and trailing pipe; a section has N+1 columns ("x" plus N)
                      // before its five account columns and N+6 after, hence the +1 and -4 tests.
                      if (child.Columns.Count > 0 && header.Count == child.Columns.Count + 1|| child.Columns.Contains("帐号") && header.Count == child.Columns.Count - 4)
                    {
                        // A blank second cell marks a wrapped line: its cells are appended to the
                        // same columns of the last row instead of making a new row.
                        if (string.IsNullOrEmpty(header[1].Replace(" ","")))
                        {
                            var row = child.Rows[child.Rows.Count - 1];
                            for (int i = 0; i < header.Count; i++)
                            {
                                row[i] = row[i]?.ToString()+ header[i].Replace(" ", "");
                            }
                        }
                        else
                        {
                            // The empty leading cell becomes the line key in column "x". The first
                            // two characters of the start date are prefixed to cells 2 and 3, so a
                            // date beginning "20" turns "230105" into "20230105". The empty
                            // trailing cell is dropped.
                            header[0] = key.Key.ToString();
                            header[2] = date.Substring(0,2)+ header[2];
                            header[3] = date.Substring(0, 2) + header[3];
                            header.RemoveAt(header.Count - 1);
                           
                            child.Rows.Add(header.ToArray());
                        }
                      
            
                        // The account columns are added once per section, after its first row,
                        // with the details read so far as defaults; later rows in the section
                        // receive those same values.
                        if (!child.Columns.Contains("帐号"))
                        {
                            child.Columns.Add(new DataColumn("帐号") { DefaultValue = bankAccount });
                            child.Columns.Add(new DataColumn("帐户名称") { DefaultValue = accountName });
                            child.Columns.Add(new DataColumn("币种") { DefaultValue = currency });
                            child.Columns.Add(new DataColumn("开户行") { DefaultValue = openAccount });

                            child.Columns.Add(new DataColumn("对手帐号") { DefaultValue = "" });
                        }


                    }
                }
            }

            // The last section has no following header line to merge it, so it is merged here.
            if (child.Rows.Count > 0)
            {
                template.Merge(child);
            }
            return template;
        }
    }
}
