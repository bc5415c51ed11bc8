/*
 * Reads HTML exports and HTML-based spreadsheet files and turns them into string tables or
 * comma-separated text lines. GetBillFlowDataTable and GetExcelCsv go through GetNodeList, which
 * uses the Winista parser to collect nodes of one tag class, and then read the cells as plain text
 * into string columns. GetFlowCsv instead works on the raw lowercased text with regular
 * expressions. It returns comma-joined detail lines, plus a second list summarising each account.
 * Cell text has "&nbsp;" removed, and on most paths commas are swapped for semicolons so values do
 * not break the CSV layout.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Winista.Text.HtmlParser;
using Winista.Text.HtmlParser.Tags;
using Winista.Text.HtmlParser.Util;

namespace RelationshipDepict.Import
{
    /// <summary>
    /// html转换helper
    /// </summary>
    public class HtmlToExcelHelper
    {
        /// <summary>
        /// Chooses the parsing path by extension alone, compared case-insensitively. A ".html" file
        /// is read as one table; anything else is read as a page with a div whose ID is
        /// "detailDiv".
        /// </summary>
        public static System.Data.DataTable GetBillFlowDataTable(string filepath)
        {
            DataTable dataTable = new System.Data.DataTable();
            string sr = File.ReadAllText(filepath);
            if (Path.GetExtension(filepath).ToLower() == ".html")
            {
                var datalist = GetNodeList(sr, typeof(TableTag), "utf-8");
                //取出主表。
                TableRow[] datatables = datalist[0].Children.SearchFor(typeof(TableRow)).ToNodeArray().Cast<TableRow>().ToArray();
                // Row 0 of the first table is skipped, row 1 supplies the column names, and data
                // starts at row 2. A data row with more cells than that header row makes Rows.Add
                // throw.
                TableColumn[] datacolumns00 = datatables[1].Children.SearchFor(typeof(TableColumn)).ToNodeArray().Cast<TableColumn>().ToArray();
                for (int i = 0; i < datacolumns00.Length; i++)
                {
                    dataTable.Columns.Add(datacolumns00[i].ToPlainTextString(), System.Type.GetType("System.String"));
                }
                for (int e = 2; e < datatables.Length; e++)
                {
                    //取出列
                    TableColumn[] datacolumns = datatables[e].Children.SearchFor(typeof(TableColumn)).ToNodeArray().Cast<TableColumn>().ToArray();
                    //取出行
                    List<string> dataRow = new List<string>();
                    for (int i = 0; i < datacolumns.Length; i++)
                    {

                        dataRow.Add(datacolumns[i].ToPlainTextString().Replace("&nbsp;", "").Replace(",", ";").Trim());
                    }
                    dataTable.Rows.Add(dataRow.ToArray());

                }
            }
            else
            {
                var datalist = GetNodeList(sr, typeof(Div), "utf-8");
                for (int i = 0; i < datalist.Size(); i++)
                {
                    var divtag = datalist[i] as ITag;
                    // Only a div whose ID attribute is exactly "detailDiv" is read, and other divs
                    // are ignored. A file with no such div yields an empty table.
                    if (divtag.Attributes["ID"] != null && divtag.Attributes["ID"].ToString() == "detailDiv")
                    {
                        List<string> accoutList = new List<string>();
                        var alist = ((INode)divtag).Children.SearchFor(typeof(LinkTag));
                        TableTag[] datatables;
                        // When the div holds a link tag, tables are taken from under the first
                        // link only; otherwise they are taken from the div itself.
                        if (alist.Size() == 0)
                        {
                            datatables = ((INode)divtag).Children.SearchFor(typeof(TableTag)).ToNodeArray().Cast<TableTag>().ToArray();
                        }
                        else
                        {
                            datatables = alist[0].Children.SearchFor(typeof(TableTag)).ToNodeArray().Cast<TableTag>().ToArray();
                        }

                        for (int e = 0; e < datatables.Length; e++)
                        {
                            // Tables whose whole text is a single newline carry nothing and are
                            // passed over.
                            if (datatables[e].ToPlainTextString() != "\n")
                            {
                                //取出行
                                TableRow[] trows = datatables[e].Children.SearchFor(typeof(TableRow)).ToNodeArray().Cast<TableRow>().ToArray();
                                // A one-row table is read as an account caption. With newlines and
                                // tabs removed, the text is split on spaces and the second piece
                                // is kept, so "Account 123" gives "123". That value applies to the
                                // data tables that follow.
                                if (trows.Length == 1)
                                {
                                    accoutList.Add(trows[0].ToPlainTextString().Replace("\n", "").Replace("\t", "").Split(' ')[1]);
                                }
                                else
                                {
                                    // Columns are built once, from the header row of the first
                                    // multi-row table, with an extra leading account column. Later
                                    // tables are assumed to share that layout.
                                    if (dataTable.Columns.Count == 0)
                                    {
                                        dataTable.Columns.Add("客户账号", System.Type.GetType("System.String"));

                                        TableColumn[] col2 = trows[0].Children.SearchFor(typeof(TableColumn)).ToNodeArray().Cast<TableColumn>().ToArray();
                                        for (int j = 0; j < col2.Length; j++)
                                        {
                                            dataTable.Columns.Add(col2[j].ToPlainTextString(), System.Type.GetType("System.String"));
                                        }
                                    }

                                    for (int j = 1; j < trows.Length; j++)
                                    {
                                        //取出列
                                        TableColumn[] datacolumns = trows[j].Children.SearchFor(typeof(TableColumn)).ToNodeArray().Cast<TableColumn>().ToArray();
                                        List<string> dataRow = new List<string>();
                                        for (int x = 0; x < datacolumns.Length; x++)
                                        {
                                            dataRow.Add(datacolumns[x].ToPlainTextString().Replace("&nbsp;", "").Trim());
                                        }
                                        // Each row is tagged with the account from the latest
                                        // one-row table, so such a table has to come first. With
                                        // none yet, the index is -1 and the call throws.
                                        dataRow.Insert(0, accoutList[accoutList.Count - 1]);

                                        dataTable.Rows.Add(dataRow.ToArray());
                                    }
                                }
                            }
                        }
                    }

                }
            }
            return dataTable;
        }

        /// <summary>
        /// 从html的csv转换为csv文件
        /// </summary>
        /// <param name="htmlPath"></param>
        /// <returns></returns>
        public static List<string> GetFlowCsv(string htmlPath, out List<string> openAccounts)
        {
            // The whole file is lowercased so tag searches match regardless of case; data values
            // are lowercased as well.
            string sr0 = File.ReadAllText(htmlPath).ToLower();
            //交易明细开始
            int txtdetailbegin = sr0.LastIndexOf("<!--txtdetailbegin-->");
            string data2 = sr0.Substring(txtdetailbegin).Replace("\t\n", "");
            //汇总数据
            int beginTag = sr0.IndexOf("<tbody>");
            int endTag = sr0.IndexOf("</tbody>");
            // Only the first tbody, up to its closing tag, is scanned for the account summary.
            string data1 = sr0.Substring(beginTag, endTag - beginTag);
            Regex regex = new Regex("(?<=(<td[^>]*?>))(.*?)(?=</td>)");
            MatchCollection matchCollection = regex.Matches(data1);
            Dictionary<string, string> clientNameAccount = new Dictionary<string, string>();
            string findStr = string.Empty;
            string accout = string.Empty;
            int trNo = 0;
            foreach (Match item in matchCollection)
            {
                trNo = trNo + 1;
                // The first five cells are skipped and the rest are read in groups of four. Cells
                // with ats 1, 5, 9... hold an account, and cells with ats 3, 7, 11... hold the
                // value stored for it. For example, cell 6 gives ats 1 (account) and cell 8 gives
                // ats 3 (value).
                if (trNo >= 6)
                {
                    int ats = trNo - 5;
                    if ((trNo - 5) % 4 == 1)
                    {
                        //账户
                        accout = item.Value?.ToString().Trim();
                    }

                    if ((ats) % 4 == 3)
                    {
                        //户名
                        if (!clientNameAccount.TryGetValue(accout, out findStr))
                        {
                            clientNameAccount.Add(accout, item.Value?.ToString().Trim());
                        }
                    }
                }
            }

            // Each match ends just before a "<br>", so the next one starts with the leftover
            // "br>", which the Replace calls strip.
            Regex regex1 = new Regex("(?<value>.*?)(?=<br>)");
            List<string> colList = new List<string>();
            List<string> stringRows = new List<string>();
            string OwnCustomID = string.Empty;
            string OwnName = string.Empty;
            string bankName = string.Empty;
            string fromAccountAndName = string.Empty;
            foreach (var item in regex1.Matches(data2))
            {
                string row = ((System.Text.RegularExpressions.Match)item).Value.Replace("br>", "").Replace("&nbsp;", "");
                // A line holding "客户账号" starts a new account. It is kept for the summary and sets
                // the account and name that prefix the detail lines after it. Each lookahead is a
                // character class, so a capture stops at the first "|" or at any single character
                // of the next label.
                if (row.Contains("客户账号"))
                {
                    colList.Add(row);
                    OwnCustomID = Regex.Match(row, @"(?<=(客户账号\s))(?<account>.*?)(?=[|客户姓名])").Value.Replace("br>", "").Replace("&nbsp;", "");
                    OwnName = Regex.Match(row, @"(?<=(客户姓名\s))(?<account>.*?)(?=[|开户行])").Value.Replace("br>", "").Replace("&nbsp;", "");
                    continue;
                }
                else if (!string.IsNullOrEmpty(row.Replace("|", ",")))
                {
                    // Only the first header line containing "交易日期" is kept; headers repeated for
                    // later accounts are dropped.
                    if (row.Contains("交易日期"))
                    {
                        if (stringRows.Count(s => s.Contains("交易日期")) > 0)
                        {
                            continue;
                        }
                    }
                    // The value stored from the summary table for this account becomes the third
                    // prefix field. If the account is absent, TryGetValue sets it to null and the
                    // field ends up empty.
                    clientNameAccount.TryGetValue(OwnCustomID, out bankName);
                    fromAccountAndName = row.Contains("交易日期") ? "账号,账户名称,交易证件号码," : OwnCustomID + "," + OwnName + "," + bankName + ",";
                    // Commas inside values become semicolons before pipes become commas, and the
                    // prefix is inserted afterwards. So "a|1,5" under account x, name n and value
                    // k turns into "x,n,k,a,1;5".
                    stringRows.Add(row.Replace("br>", "").Replace("&nbsp;", "").Replace(",", ";").Replace("|", ",").Insert(0, fromAccountAndName));
                }
            }

            // Builds the account summary: a fixed header, then one line per saved account line,
            // with each field taken from the text between its label and the next label.
            List<string> ownlist = new List<string>();
            ownlist.Add("客户账号,客户姓名,开户行,余额,币种,状态,开户日期,最后交易日期");
            foreach (var item in colList)
            {
                OwnCustomID = Regex.Match(item, @"(?<=(客户账号\s))(?<account>.*?)(?=[|客户姓名])").Value;
                OwnName = Regex.Match(item, @"(?<=(客户姓名\s))(?<account>.*?)(?=[|开户行])").Value;
                bankName = Regex.Match(item, @"(?<=(开户行\s))(?<account>.*?)(?=[|余额])").Value;
                string balance = Regex.Match(item, @"(?<=(余额\s))(?<account>.*?)(?=[|币种])").Value;
                string currencycode = Regex.Match(item, @"(?<=(币种\s))(?<account>.*?)(?=[|状态])").Value;
                string cardstatus = Regex.Match(item, @"(?<=(状态\s))(?<account>.*?)(?=[|开户日期])").Value;
                string cardopendate = Regex.Match(item, @"(?<=(开户日期\s))(?<account>.*?)(?=[|最后交易日期])").Value;
                // The last field takes everything after its label to the end of the line.
                string lastdealdate = Regex.Match(item, @"(?<=(最后交易日期\s))(?<account>.*?)(.*)").Value;
                ownlist.Add(OwnCustomID + "," + OwnName + "," + bankName + "," + balance + "," + currencycode + "," + cardstatus + "," + cardopendate + "," + lastdealdate);
            }
            openAccounts = ownlist;
            return stringRows;
        }

        /// <summary>
        /// Excel(xls)转csv
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static DataTable GetExcelCsv(string filePath)
        {
            DataTable dataTable = new System.Data.DataTable();
            // The file is decoded as GB2312 and lowercased, so the column names come out
            // lowercased too.
            string sr = File.ReadAllText(filePath, System.Text.Encoding.GetEncoding("GB2312")).ToLower();
            // Every table row in the document is collected, whatever table it sits in. The first
            // row supplies the column names and the rest are data, each with at most as many cells
            // as the first.
            var datalist = GetNodeList(sr, typeof(TableRow), "utf-8");
            TableColumn[] col1 = datalist[0].Children.SearchFor(typeof(TableColumn)).ToNodeArray().Cast<TableColumn>().ToArray();
            for (int i = 0; i < col1.Length; i++)
            {
                dataTable.Columns.Add(col1[i].ToPlainTextString(), System.Type.GetType("System.String"));
            }
            for (int i = 1; i < datalist.Size(); i++)
            {
                TableColumn[] datacolumns = datalist[i].Children.SearchFor(typeof(TableColumn)).ToNodeArray().Cast<TableColumn>().ToArray();
                List<string> dataRow = new List<string>();
                for (int j = 0; j < datacolumns.Length; j++)
                {
                    dataRow.Add(datacolumns[j].ToPlainTextString().Replace("&nbsp;", "").Replace(",", ";").Trim());
                }
                dataTable.Rows.Add(dataRow.ToArray());
            }
            return dataTable;
        }

        /// <summary>
        /// 获取列表
        /// </summary>
        /// <param name="htmlsource"></param>
        /// <param name="type"></param>
        /// <param name="charset"></param>
        /// <returns></returns>
        private static NodeList GetNodeList(string htmlsource, Type type, string charset)
        {

            // Parsing with a NodeClassFilter returns the nodes of the requested tag class as a
            // NodeList.
            Winista.Text.HtmlParser.NodeFilter filter = new Winista.Text.HtmlParser.Filters.NodeClassFilter(type);

            return Winista.Text.HtmlParser.Parser.CreateParser(htmlsource, charset).Parse(filter);
        }
    }
}
