/*
 * Reads a delimited text file as numbered non-blank records and turns them into DataTables for
 * import. The constructor picks the separator from the first 20 lines, and every read goes back to
 * the file through ReadCsv, which numbers non-blank lines from 1. Each public read first offers
 * the records to the ICsvRule instances collected once by the static constructor, and the first
 * rule that accepts them builds the table. Otherwise the reader splits lines itself, rejoining
 * quoted fields with ArrangeContent. GetTableHeader sets isFlowData through the matched rule, so
 * it should run before GetDataTable or LinesCount.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Miverio.IA.Client.Windows;
using Miverio.IA.Infrastructure.Core;
using iTextSharp.text.pdf;

namespace RelationshipDepict.Import
{
    public class CSVReader : IFileReader
    {
        public static string[] TXTSeparator = { "\t", "|" };
        public static string[] CSVSeparator = { "," };
        private int startIndexRow = 1;
        /// <summary>
        /// Set by CheckRule to the first rule that accepts the records; when no rule matches, it
        /// keeps its earlier value.
        /// </summary>
        private ICsvRule csvRule = null;
        private static List<ICsvRule> rules = new List<ICsvRule>();

        /// <summary>
        /// Finds every class in this assembly that implements ICsvRule and creates one instance
        /// through its parameterless constructor; the IsClass test skips interfaces. The list is
        /// static, so all readers share these instances, and its order sets which rule CheckRule
        /// tries first.
        /// </summary>
        static CSVReader()
        {
            var ruleTypes = typeof(CSVReader).Assembly.GetTypes()
                .Where(p => typeof(ICsvRule).IsAssignableFrom(p)).ToList();
            foreach (var type in ruleTypes)
            {
                if (type.IsClass)
                {
                    var rule = Activator.CreateInstance(type) as ICsvRule;
                    rules.Add(rule);
                }
            }
        }

        public string FileName { get; set; }

        public string[] Separators { get; set; }

        /// <summary>
        /// Picks the first separator that splits a non-blank line among the first 20 into more than
        /// three pieces. Lines are tried in order and, within a line, separators in argument order,
        /// with each separator string split as a set of characters. If no line qualifies,
        /// Separators stays null.
        /// </summary>
        public CSVReader(string fileName, params string[] separators)
        {
            FileName = fileName;
            var lines = FileHelper.GetFileLineText(fileName).Take(20);
            foreach (var line in lines)
            {
                if (string.IsNullOrWhiteSpace(line)) { continue; }
                foreach (var sep in separators)
                {
                    if (line.Split(sep.ToArray()).Count() > 3)
                    {
                        Separators = new string[] { sep };
                        return;
                    }
                }
            }
        }

        private Dictionary<int, string> ReadCsv()
        {
            return ReadCsv(1);
        }

        /// <summary>
        /// True until a matched rule's GetTableHeaderIndex sets it through its ref parameter; it
        /// chooses GetFlowData over GetAccountData.
        /// </summary>
        private bool isFlowData = true;
        /// <summary>
        /// Numbers only non-blank lines, from 1, and keeps the trimmed lines whose number is at
        /// least startIndex, keyed by that number. A positive count stops after that many records,
        /// and -1 reads to the end. With lines "a", "", "b", "c", startIndex 2 and count 1, the
        /// result is {2: "b"}.
        /// </summary>
        private Dictionary<int, string> ReadCsv(int startIndex, int count = -1)
        {
            var recordCount = 0;
            Dictionary<int, string> records = new Dictionary<int, string>();
            var lines = FileHelper.GetFileLineText(FileName);
            foreach (var line in lines)
            {
                if (string.IsNullOrEmpty(line.Trim()))
                {
                    continue;
                }
                recordCount++;
                if (startIndex <= recordCount)
                {
                    records.Add(recordCount, line.Trim());
                    if (records.Count == count && count > 0)
                    {
                        break;
                    }
                }
            }
            return records;
        }

        /// <summary>
        /// Each row starts with its record number, followed by the rejoined fields, and values past
        /// the table's column count are dropped. Any exception is logged, so that row is left out
        /// while the other rows are still added.
        /// </summary>
        private void SetDataRow(ref DataTable dt, int rowIdx, string text)
        {
            try
            {
                var columnCount = dt.Columns.Count;
                if (string.IsNullOrEmpty(text))
                {
                    return;
                }

                var columns = ArrangeContent(text.Split(Separators, StringSplitOptions.None));
                columns.Insert(0, rowIdx.ToString());
                dt.Rows.Add(columns.Take(columnCount).ToArray());
            }
            catch (Exception ex)
            {
                LoggerHelper.ShowLocalError(ex);
            }
        }

        /// <summary>
        /// Rebuilds fields that the separator split inside double quotes, after stripping tabs, nul
        /// characters, leading apostrophes and outer spaces from each piece. A piece that opens
        /// with an odd number of quotes starts a quoted field, and the pieces up to one that ends
        /// with an odd count are joined with commas. For ["a", "\"b", "c\"", "d"] the result is
        /// ["a", "b,c", "d"]. Null or empty input returns null, and text still open when the pieces
        /// run out is not added.
        /// </summary>
        public static List<string> ArrangeContent(string[] cols)
        {
            if (cols == null || cols.Length == 0)
            {
                return null;
            }
            IList<string> arrayList = new List<string>();
            bool flag = false;
            string text = string.Empty;
            string text2 = string.Empty;
            for (int i = 0; i < cols.Length; i++)
            {
                string item = cols[i];
                text2 = item.Replace("\t", "").Replace("\0", "").TrimStart('\'')
                    .Trim();
                if (!flag && text2.IndexOf('"') == -1)
                {
                    arrayList.Add(text2);
                }
                else if (!flag && CSVReader.IsEvenQuota(text2))
                {
                    arrayList.Add(CSVReader.SubQuotaString(text2));
                }
                else if (text2.IndexOf('"') == 0 && !CSVReader.IsEvenQuota(text2))
                {
                    text = text2.Substring(1);
                    flag = true;
                }
                else if (text2.IndexOf('"') == text2.Length - 1 && !CSVReader.IsEvenQuota(text2))
                {
                    string text3 = text2.Substring(0, text2.Length - 1);
                    text = $"{text},{text3}";
                    arrayList.Add(text);
                    flag = false;
                }
                else if (text2.IndexOf('"') == -1)
                {
                    text = $"{text},{text2}";
                }
                else if (CSVReader.IsEvenQuota(text2))
                {
                    text = $"{text},{CSVReader.SubQuotaString(text2)}";
                }
            }
            return arrayList.ToList();
        }

        /// <summary>
        /// Counts quote characters by the length lost when they are removed; zero quotes counts as
        /// even.
        /// </summary>
        private static bool IsEvenQuota(string item)
        {
            int length = item.Length;
            int length2 = item.Replace("\"", "").Length;
            return (length - length2) % 2 == 0;
        }

        /// <summary>
        /// Drops the first and last characters and turns doubled quotes into single ones, so "x""y"
        /// with its outer quotes becomes x"y. The item needs at least two characters.
        /// </summary>
        private static string SubQuotaString(string item)
        {
            return item.Substring(1, item.Length - 2).Replace("\"\"", "\"");
        }
        /// <summary>
        /// Because the rule instances are shared, the two file-based rules get this reader's
        /// FileName and Separators before each check. Rules are tried in list order, and the first
        /// one that accepts the records is kept in csvRule.
        /// </summary>
        private bool CheckRule(Dictionary<int, string> data)
        {
            foreach (var rule in rules)
            {
                if (rule is NoAccountFlowTextRule)
                {
                    (rule as NoAccountFlowTextRule).FileName = FileName;
                    (rule as NoAccountFlowTextRule).Separators = Separators;
                }
                else if (rule is NoNumberMobileFlowTextRule)
                {
                    (rule as NoNumberMobileFlowTextRule).FileName = FileName;
                    (rule as NoNumberMobileFlowTextRule).Separators = Separators;
                }
                if (rule.Check(data))
                {
                    csvRule = rule;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Falls back to a plain table when no rule matches. The record at heardIndex becomes the
        /// header row with the record number as its first column, and that header record is
        /// skipped where the read takes it in.
        /// </summary>
        public DataTable GetDataTable(string sheet, int heardIndex = 0, int startIdx = 1, int count = -1)
        {
            // The records go to the rule check before any header handling, so a matched rule
            // receives exactly the requested page.
            var records = ReadCsv(startIdx, count);
            if (CheckRule(records))
            {
                if (!isFlowData)
                {
                    return csvRule.GetAccountData(records);
                }
                return csvRule.GetFlowData(records);
            }
            else
            {
                // When startIdx is at or before the header, it moves to the header index; only the
                // header record is skipped, so a page read from below it keeps its first record.
                startIdx = startIdx <= heardIndex ? heardIndex : startIdx;
                // With the default heardIndex of 0, this read returns record 1, because numbering
                // starts at 1. The header's first column is the header record's number, matching
                // the record-number column that each data row starts with.
                var firstline = ReadCsv(heardIndex, 1).ElementAt(0);
                var columns = ArrangeContent(firstline.Value.Split(Separators, StringSplitOptions.None));
                columns.Insert(0, firstline.Key.ToString());

                var htable = new DataTable();
                ImportHelper.GetTableHeaders(columns).ForEach(T =>
                {
                    htable.Columns.Add(new DataColumn(T));
                });
                foreach (var text in records)
                {
                    if (text.Key == heardIndex) { continue; }
                    SetDataRow(ref htable, text.Key, text.Value);
                }

                return htable;
            }
        }

        public int LinesCount(string sheet = null)
        {
            // Counts from record 1. When a rule matches, the count is the number of rows in the
            // rule's table; otherwise every non-blank line is counted, header included.
            var records = ReadCsv();
            if (records == null || records.Count == 0)
            {
                return 0;
            }
            if (CheckRule(records))
            {
                if (!isFlowData)
                {
                    return csvRule.GetAccountData(records).Rows.Count;
                }
                return csvRule.GetFlowData(records).Rows.Count;
            }
            return records.Count;
        }

        public List<ExcelSheet> GetSheets()
        {
            // A delimited file has no sheets, so the list is always empty.
            return new List<ExcelSheet>();
        }

        public void Dispose()
        {

        }

        public TableHeaderIndex GetTableHeader(string sheetName, TableHeaderExtractRule rule = null)
        {
            // Only the first 50 records from startIndexRow are searched for a header.
            var records = ReadCsv(startIndexRow, 50);

            TableHeaderIndex tableHeader = null;
            if (CheckRule(records))
            {
                csvRule.GetTableHeaderIndex(rule, records, ref tableHeader, ref isFlowData);
            }
            else
            {
                // With no rule, the Where filter yields nothing, so the loop is skipped and the
                // fallback below supplies the header.
                var accurateRules = rule == null ? null : ImportHelper.GetAccurateRules(rule.Rule);
                foreach (var record in records.Where(R => rule != null))
                {
                    var cols = record.Value.Split(Separators, StringSplitOptions.None);
                    var columns = ArrangeContent(cols);
                    columns.Insert(0, record.Key.ToString());
                    // Counts the patterns that match at least one column once spaces are removed,
                    // ignoring case, and the first record that reaches MatchCount becomes the
                    // header. With five patterns and a MatchCount of 3, a row that matches three
                    // of them is taken.
                    var ss = accurateRules.Count(R => columns.Exists(T =>
                    {
                        return Regex.IsMatch(T.Replace(" ", ""), R, RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace);
                    }));
                    if (ss >= rule.MatchCount)
                    {
                        tableHeader = new TableHeaderIndex()
                        {
                            Header = ImportHelper.GetTableHeaders(columns),
                            RowIndex = record.Key,
                            IsRule = true,
                            SheetName = sheetName
                        };
                        break;
                    }
                }
                if (tableHeader == null)
                {
                    // The fallback header comes from the first record read, tagged with
                    // startIndexRow and no sheet name, and IsRule is left unset.
                    var cols = records.First().Value.Split(Separators, StringSplitOptions.None);
                    var columns = ArrangeContent(cols);
                    columns.Insert(0, startIndexRow.ToString());
                    tableHeader = new TableHeaderIndex()
                    {
                        Header = ImportHelper.GetTableHeaders(columns),
                        RowIndex = startIndexRow,
                        SheetName = null
                    };
                }


            }
            return tableHeader;
        }

        /// <summary>
        /// A CSV holds one table, so the list contains the single header found with an empty sheet
        /// name.
        /// </summary>
        public List<TableHeaderIndex> GetTableHeader(TableHeaderExtractRule rule = null)
        {
            var tableHeaders = new List<TableHeaderIndex>();
            var th = GetTableHeader("", rule);
            tableHeaders.Add(th);
            return tableHeaders;
        }
    }
}
