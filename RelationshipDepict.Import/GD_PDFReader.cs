/*
 * Recognises another bank's PDF statement and rebuilds its table rows as comma-separated lines.
 * Check stores the path, and it passes when a line among the first 100 lines of extracted text
 * holds every header keyword. PageList then reads each page with a fresh position-aware strategy,
 * and GetAllPageLine splits the page texts into lines, keeping the header line only once. The
 * strategy takes the customer name and account from labelled text and records the header cells'
 * positions. It places each later run into a column by its X, padding skipped columns with commas.
 */
using System.Collections.Generic;
using System.Linq;
using iTextSharp.text.pdf;
using iTextSharp.text.pdf.parser;
using System;
using System.Text;
using System.Text.RegularExpressions;
using Miverio.IA.Client.Windows;
using System.util;
using Miverio.IA.Infrastructure.Core;

namespace RelationshipDepict.Import
{
    public class GD_PDFReader : IPDFRule
    {
        /// <summary>
        /// All keywords must be substrings of a single line for Check to pass.
        /// </summary>
        private List<string> FlowRule = new List<string>() { "客户账号", "交易日期"
            ,"交易地点" ,"存入金额" ,"转出金额" ,"账户余额" ,"摘要" ,"对方账号" ,"对方名称" };

        private string fileName = string.Empty;
        /// <summary>
        /// 检查内容是否符合规则
        /// </summary>
        /// <param name="file"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        public bool Check(string file, string content)
        {
            fileName = file;
            string[] lineContents = content.Split('\n');
            // At most 100 lines are inspected, and no matching line gives false.
            for (int j = 0; j < 100; j++)
            {
                if (j >= lineContents.Length)
                {
                    break;
                }
                string linContent = lineContents[j];
                if (FlowRule.All(T => linContent.Contains(T)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 页列表
        /// </summary>
        /// <returns></returns>
        public List<string> PageList()
        {
            List<string> pageStionList = new List<string>();
            try
            {
                PdfReader reader = new PdfReader(fileName);
                {
                    int pageCount = reader.NumberOfPages;
                    PDFExtractionStategy pdfStratgy;
                    for (int i = 1; i <= pageCount; i++)
                    {
                        // A new strategy per page resets the header positions, name, account and
                        // row state, so a page is tabulated only if it shows its own 客户账号 header.
                        pdfStratgy = new PDFExtractionStategy();
                        pageStionList.Add(PdfTextExtractor.GetTextFromPage(reader, i, pdfStratgy));
                    }
                }
                reader.Close();
            }
            catch (Exception ex)
            {
                // Errors are logged, and the pages read before the failure are still returned.
                Miverio.IA.Infrastructure.Core.LoggerHelper.ShowLocalError(ex, "");
            }

            return pageStionList;
        }

        /// <summary>
        /// 获取所有行
        /// </summary>
        /// <returns></returns>
        public List<string> GetAllPageLine()
        {
            List<string> pageLine = new List<string>();
            // This becomes true after the first non-empty line is kept, so every later line
            // containing 客户账号, such as a header repeated on a later page, is skipped.
            bool header = false;
            var pageList = PageList();
            foreach (var page in pageList)
            {
                var pagelines = page.Split(Environment.NewLine.ToArray(), StringSplitOptions.RemoveEmptyEntries);
                foreach (var line in pagelines)
                {
                    if (line.Contains("客户账号") && header)
                    {
                        continue;
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(line))
                        {
                            header = true;
                            // Trailing commas left by empty trailing cells are removed.
                            pageLine.Add(line.TrimEnd(','));
                        }
                    }
                }
            }
            return pageLine;
        }

        /// <summary>
        /// 智能BJNH_PD
        /// </summary>
        public class PDFExtractionStategy : ITextExtractionStrategy
        {
            /// <summary>
            /// Set once the 客户账号 header run is seen; from then on every run is placed into the
            /// table.
            /// </summary>
            private bool isBill;

            private float lineY;

            private float headerY;

            private int cellIndex;

            StringBuilder AllLines = new StringBuilder();

            private List<string> strLine = new List<string>();

            /// <summary>
            /// Holds the current row's cells without separators, so its Count is the number of
            /// cells filled so far.
            /// </summary>
            private List<string> strTemLine = new List<string>();

            /// <summary>
            /// Bounding boxes of the header-row runs in render order; GetCellPosition uses them as
            /// column markers.
            /// </summary>
            private List<RectangleJ> cellPosition = new List<RectangleJ>();

            private string nameRule = "客户姓名:(?<账户名称>.*)";

            private string accountRule = "客户账号:(?<账号>.*)";

            private string name = string.Empty;

            private string account = string.Empty;

            private string ctxt = string.Empty;

            public void BeginTextBlock()
            {

            }

            public void EndTextBlock()
            {
                // A comma is added to the row text after each text block in table mode, but
                // strTemLine is not updated.
                if (isBill)
                {
                    strLine.Add(",");
                }
            }

            public string GetResultantText()
            {
                // The row still being collected when the page ends is flushed the same way.
                if (isBill && strLine.Count > 0)
                {
                    FlushLine();
                }
                return AllLines.ToString();
            }

            /// <summary>
            /// Writes the finished row: the header row gets the name column label, data rows get
            /// the customer name prefixed.
            /// </summary>
            private void FlushLine()
            {
                if (headerY == lineY)
                {
                    strLine.Insert(0, "帐户名称,");
                }
                else
                {
                    // A row whose first entry is a bare comma gets the current account put in
                    // front of that comma.
                    if (strLine[0] == ",")
                    {
                        strLine.Insert(0, account);
                    }
                    strLine.Insert(0, name + ",");
                }
                AllLines.AppendLine(string.Join("", strLine));
                // Both lists are replaced, so the next row starts empty.
                strLine = new List<string>();
                strTemLine = new List<string>();
            }

            public void RenderImage(ImageRenderInfo renderInfo)
            {
                return;
            }

            public void RenderText(TextRenderInfo renderInfo)
            {
                // The descent line's box gives the run's X, width and bottom Y; runs that share a
                // Y form one row.
                RectangleJ curLine = renderInfo.GetDescentLine().GetBoundingRectange(); //获取矩形Rectangle
                // A change of Y ends the current row; before the header is seen nothing is
                // collected, so nothing is flushed.
                if (curLine.Y != lineY && isBill)
                {
                    FlushLine();
                }
                // Commas become full-width commas so that ASCII commas stay reserved as cell
                // separators.
                ctxt = renderInfo.GetText().Replace(",", "，");
                // The named group captures only what follows the label in the same run, so a value
                // rendered in a separate run is not picked up.
                if (Regex.IsMatch(ctxt, nameRule))
                {
                    name = Regex.Match(ctxt, nameRule)?.Groups["账户名称"]?.Value?.Trim();
                }
                else if (Regex.IsMatch(ctxt, accountRule))
                {
                    account = Regex.Match(ctxt, accountRule)?.Groups["账号"]?.Value?.Trim();
                }
                // Only a run whose whole text is 客户账号 marks the header row: its Y is kept and
                // table mode starts.
                if (ctxt == "客户账号")
                {
                    headerY = curLine.Y;
                    isBill = true;
                }
                // Every run on the header's Y, the 客户账号 run included, is recorded as a column
                // marker.
                if (headerY == curLine.Y)
                {
                    cellIndex++;
                    cellPosition.Add(curLine); //记录表头单元格位置
                }
                if (isBill)
                {
                    int idx = GetCellPosition(curLine);
                    if (idx == 0 && strTemLine.Count == 0)
                    {
                        strLine.Add(account);
                        strLine.Add(",");
                        strTemLine.Add(account);
                    }
                    else
                    {
                        // Empty cells are added until the row's cell count reaches the column
                        // index. Example: with one cell filled and index 3, two commas are added,
                        // so the run becomes cell 3 counted from 0; index -1 adds nothing.
                        while (strTemLine.Count < idx)
                        {
                            strLine.Add(",");
                            strTemLine.Add("");
                        }
                    }
                    strTemLine.Add(ctxt);
                    strLine.Add(ctxt);
                }
                // Updated last, so the next run is compared with this run's line.
                lineY = curLine.Y;
            }

            /// <summary>
            /// first is the last marker in the list whose X is at or left of the run's X. second is
            /// the first marker whose X is at or right of the run's right edge. Example: markers at
            /// X 10, 50 and 90 and a run from 55 to 70 give index 1 for first and 2 for second, and
            /// since they are adjacent the result is 1.
            /// </summary>
            private int GetCellPosition(RectangleJ c)
            {
                var first = cellPosition.LastOrDefault(T => T.X <= c.X); //之前第一个的对象，没有返回null
                var second = cellPosition.FirstOrDefault(T => T.X >= c.X + c.Width);//就返回了第一个对象，没有返回null
                int idx = -1;
                if (first == null && second != null)
                {
                    idx = cellPosition.IndexOf(second);
                }
                else if (first != null && second == null)
                {
                    idx = cellPosition.IndexOf(first);
                }
                else if (first != null && second != null)
                {
                    int index1 = cellPosition.IndexOf(first);
                    int index2 = cellPosition.IndexOf(second);
                    idx = index2 - index1 == 1 ? index1 : index2 - 1;
                }

                // Index 0 is reported as -1, the same as when no marker matches.
                return idx == 0 ? -1 : idx;
            }
        }
    }
}
