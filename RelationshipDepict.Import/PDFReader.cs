/*
 * Reads a PDF as an IFileReader. The static constructor makes an instance of every IPDFRule class
 * in this assembly. GetReadPDF extracts page 1's text, takes the first rule whose Check accepts
 * the file name and that text, and returns that rule's lines. ReadCsv numbers the non-blank
 * trimmed lines, and GetDataTable and GetTableHeader split those lines on Separators (a comma) and
 * add a leading line-index column. Each call reads the file again, because no lines are cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Miverio.IA.Client.Windows;

using RelationshipDepict.Import;
using System.Reflection;
using System.Data;

namespace RelationshipDepict.Import
{
    public class PDFReader : IFileReader
    {
        /// <summary>
        /// Shared by all instances and filled once by the static constructor.
        /// </summary>
        private static List<IPDFRule> rules;
        public string FileName { get; set; }
        public string[] Separators { get; set; }
        public PDFReader(string fileName)
        {
            this.FileName = fileName;
            this.Separators = new string[] { ",", };
        }

        static PDFReader()
        {
            rules = new List<IPDFRule>();
            // IsAssignableFrom also matches IPDFRule itself, and the IsClass test drops it. Each
            // rule class needs a public parameterless constructor for Activator.CreateInstance.
            foreach (var item in typeof(PDFReader).Assembly.GetTypes().Where(p => typeof(IPDFRule).IsAssignableFrom(p)).ToList())
            {
                if (item.IsClass)
                {
                    IPDFRule rule = Activator.CreateInstance(item) as IPDFRule;
                    rules.Add(rule);
                }
            }
        }

        public List<string> GetReadPDF()
        {
            iTextSharp.text.pdf.PdfReader reader = new iTextSharp.text.pdf.PdfReader(this.FileName);
            // Only page 1 is used to choose a rule. The lines themselves come from the rule.
            string text = iTextSharp.text.pdf.parser.PdfTextExtractor.GetTextFromPage(reader, 1);
            reader.Close();
            // The first matching rule in GetTypes order wins. If no rule matches, the reader acts
            // as an empty file.
            var rule = GetPDFRule(text);
            if (rule == null)
                return new List<string>();
            return rule.GetAllPageLine();
        }

        private IPDFRule GetPDFRule(string text)
        {
            foreach (var item in rules)
            {
                if (item.Check(FileName, text))
                    return item;
            }
            return null;
        }

        private void SetDataRow(ref DataTable dt, int rowIdx, string text)
        {
            try
            {
                if (string.IsNullOrEmpty(text))
                    return;
                // Puts the line's index in front so the row lines up with the index column added
                // to the header. A line with more fields than there are columns makes Rows.Add
                // throw; the exception is logged and the row is skipped.
                var list = text.Split(this.Separators, StringSplitOptions.None).ToList() as IList<string>;
                list.Insert(0, rowIdx.ToString());
                dt.Rows.Add(list.ToArray());
            }
            catch (Exception ex)
            {
                ex.CatchAndLog();
            }
        }

        public DataTable GetDataTable(string sheet, int heardIndex = 0, int startIdx = 1, int count = -1)
        {
            var dic = this.ReadCsv(startIdx, count);
            var header = this.ReadCsv(heardIndex, 1);
            // The header line's own index becomes the first column name. For example, index 0 and
            // the line "Date,Amount" give the columns "0", "Date" and "Amount". ElementAt throws
            // if no non-blank line exists at that index.
            var hearderList = header.ElementAt(0).Value.Split(this.Separators, StringSplitOptions.None).ToList();
            hearderList.Insert(0, header.ElementAt(0).Key.ToString());
            DataTable dt = new DataTable();
            dt.Columns.AddRange(hearderList.Select(T => new DataColumn(T)).ToArray());
            // 有可能 第一行就是标题
            foreach (var item in dic)
            {
                // Drops the header row when it falls inside the data range, which happens when
                // startIdx is at or below heardIndex.
                if (item.Key != heardIndex)
                    SetDataRow(ref dt, item.Key, item.Value);
            }

            return dt;
        }

        public int LinesCount(string sheet = null)
        {
            // Counts every line the rule returns, blank ones included, while ReadCsv indexes only
            // non-blank lines.
            return this.GetReadPDF().Count;
        }

        private Dictionary<int, string> ReadCsv(int startIndex, int count = -1)
        {
            // idx advances only on non-blank lines, so keys are positions among non-blank lines.
            // For the lines "a", "", "b", "c" with startIndex 1 and count 1, the result is
            // {1:"b"}. A count of 0 or less reads all lines.
            int idx = 0;
            var dic = new Dictionary<int, string>();
            foreach (var item in this.GetReadPDF())
            {
                if (string.IsNullOrEmpty(item.Trim()))
                    continue;
                if (idx >= startIndex)
                {
                    dic.Add(idx, item.Trim());
                    if (dic.Count == count && count > 0)
                        break;
                }
                idx++;
            }
            return dic;
        }

        public TableHeaderIndex GetTableHeader(string sheetName, TableHeaderExtractRule rule = null)
        {
            // The header is always the first non-blank line, with "0" as the index column. The
            // rule argument is not used.
            var header = this.ReadCsv(0, 10);
            var hearderList = header.ElementAt(0).Value.Split(this.Separators, StringSplitOptions.None).ToList();
            hearderList.Insert(0, 0.ToString());
            return new TableHeaderIndex
            {
                Header = ImportHelper.GetTableHeaders(hearderList),
                RowIndex = 0,
                SheetName = null,
                IsRule = true
            };
        }

        /// <summary>
        /// Returns a one-item list, because a PDF has only the one header.
        /// </summary>
        public List<TableHeaderIndex> GetTableHeader(TableHeaderExtractRule rule = null)
        {
            List<TableHeaderIndex> ret = new List<TableHeaderIndex>();
            var header = this.GetTableHeader("", rule);
            ret.Add(header);
            return ret;
        }

        /// <summary>
        /// A PDF has no sheets.
        /// </summary>
        public List<ExcelSheet> GetSheets()
        {
            return new List<ExcelSheet>();
        }

        #region Dispose
        public void Dispose()
        {
            
        }
        #endregion
    }
}
