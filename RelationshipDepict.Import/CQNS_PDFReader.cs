/*
 * Reads a PDF whose transaction header holds every word in FlowRule and turns the table into
 * comma-joined lines, each prefixed with an account number and a name. Check records the file
 * path. PageList parses each page with a fresh PDFExtractionStategy, so each page rebuilds its
 * columns from its own "交易日期" header. The strategy breaks rows on vertical drops and cells on
 * horizontal gaps, and maps data cells to header columns. Regular expressions pull the name and
 * account into static fields shared by every instance. GetAllPageLine keeps the first header line
 * and drops later ones.
 */
using iText.Kernel.Geom;
using iText.Kernel.Pdf;
using iText.Kernel.Pdf.Canvas.Parser;
using iText.Kernel.Pdf.Canvas.Parser.Data;
using iText.Kernel.Pdf.Canvas.Parser.Listener;
using RelationshipDepict.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace RelationshipDepict.Import
{
    /// <summary>
    /// Statement reader recognised by a transaction-list header; each output line is prefixed with
    /// the account number and holder name.
    /// </summary>
    public class CQNS_PDFReader:IPDFRule
    {
        #region 判断PDF内容
   
        /// <summary>
        /// Each word is matched as a substring, so longer headings containing it also qualify.
        /// </summary>
        private List<string> FlowRule = new List<string>(new string[] { "交易日期",
                                                                            "交易发生额",
                                                                            "账户余额",
                                                                            "对方账号",
                                                                            "对方户名",
                                                                            "摘要",
                                                                            "备注"});
        /// <summary>
        /// Set by Check and opened by PageList, so Check must be called first.
        /// </summary>
        private string fileName = string.Empty;

        /// <summary>
        /// 判断内容是否符合
        /// </summary>
        /// <param name="file"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        public bool Check(string file, string content)
        {
            fileName = file;
            // Blank lines from the "\n" split are kept and count toward the 100 lines scanned.
            string[] sp = content.Split("\n".ToArray(), StringSplitOptions.None);
            for (int j = 0; j < 100; j++)
            {
                if (j >= sp.Length)
                    break;
                string linContent = sp[j];
                // All seven header words must appear on one line within the first 100 lines.
                if (FlowRule.All(T => linContent.Contains(T)))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region 提取PDF页面行
       
        /// <summary>
        /// 获取全文行
        /// </summary>
        /// <returns></returns>
        public List<string> PageList()
        {
            List<string> result = new List<string>();
            try
            {
                using (PdfReader pdfReader = new PdfReader(fileName))
                {
                    using (PdfDocument document = new PdfDocument(pdfReader))
                    {
                        int page = document.GetNumberOfPages();
                        for (int i = 1; i <= page; i++)
                        {
                            // No state passes between pages. A page without its own header never
                            // enters data mode, and its table text is not written.
                            PDFExtractionStategy strategy = new PDFExtractionStategy();
                            // GetTextFromPage routes the page's text chunks to RenderText and then
                            // returns GetResultantText, which adds the page's final line.
                            result.Add(PdfTextExtractor.GetTextFromPage(document.GetPage(i), strategy));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is logged and the pages extracted so far are still returned.
                Miverio.IA.Client.Windows.ExceptionHelper.CatchAndLog(ex);
            }
            return result;
        }

        #endregion
        /// <summary>
        /// 每页
        /// </summary>
        /// <returns></returns>
        public List<string> GetAllPageLine()
        {
            List<string> PageLine = new List<string>();
            // Becomes true after the first kept line, so only the first header line survives. Any
            // later line containing "交易日期", data rows included, is skipped.
            bool head = false;
            foreach (string item in PageList())
            {
                // Splits on CR and LF separately and drops empty pieces.
                foreach (string lineitem in item.Split(Environment.NewLine.ToArray(), StringSplitOptions.RemoveEmptyEntries))
                {
                    //表头除第一页其他删除
                    if (lineitem.Contains("交易日期") && head)
                        continue;
                    if (!string.IsNullOrEmpty(lineitem))
                    {
                        head = true;
                        // Trailing commas are removed, so empty cells at a row's right end vanish.
                        PageLine.Add(lineitem.TrimEnd(','));
                    }
                }
            }
            return PageLine;
        }

        #region pdf Reader

        /// <summary>
        /// One instance serves one page. The header found on that page defines the columns used for
        /// every later data row on the page.
        /// </summary>
        public class PDFExtractionStategy : ITextExtractionStrategy, IEventListener
        {
            /// <summary>
            /// Finished rows for the page, one comma-joined line each.
            /// </summary>
            private StringBuilder result = new StringBuilder();

            /// <summary>
            /// Cells of the row being built, indexed by header column once data rows begin.
            /// </summary>
            private List<string> strLine = new List<string>();
            //姓名
            static string name = string.Empty;
            /// <summary>
            /// Lazy match up to the account label or the end of the text. For example,
            /// "客户名称:ABC卡/折/账号:123" gives "ABC".
            /// </summary>
            private string nameRule = "客户名称:(?<账户名称>.*?)(?=卡/折/账号|$)";
            //卡号
            static string account = string.Empty;
            /// <summary>
            /// \d* allows an empty match, which sets the account to an empty string when the digits
            /// come in a later text chunk.
            /// </summary>
            private string accountRule = "卡/折/账号:(?<账号>\\d*)";

            /// <summary>
            /// Header cell rectangles in left-to-right order, the reference for GetCellPosition.
            /// </summary>
            List<Rectangle> cellRect = new List<Rectangle>();
            private bool isDataRow;
            private bool isHeadRow;
            private string rowTxt = string.Empty;
            /// <summary>
            /// Previous chunk's baseline rectangle, used for gap and row-break tests.
            /// </summary>
            private Rectangle lastCellRectangle;
            /// <summary>
            /// Bottom of the current row; a chunk whose top is below it starts a new row.
            /// </summary>
            internal float rowY;

            /// <summary>
            /// Flushes the pending cell into the last chunk's column when that slot is empty,
            /// otherwise appends it. The row is then prefixed with account and name, even on a page
            /// that never reached data mode.
            /// </summary>
            public string GetResultantText()
            {
                if (isDataRow && rowTxt.Trim().Length > 0)
                {
                    int position = GetCellPosition(lastCellRectangle);
                    if (position >= 0 && strLine.Count > position && strLine[position] == "")
                    {
                        strLine[position] = rowTxt;
                    }
                    else
                    {
                        strLine.Add(rowTxt);
                    }
                }
                strLine.Insert(0, name ?? "");
                strLine.Insert(0, account ?? "");
                result.AppendLine(string.Join(",", strLine));
                return result.ToString();
            }

            public void RenderText(TextRenderInfo renderInfo)
            {
                // Whitespace-only pending text counts as empty, so spaces alone never trigger a
                // row or cell break.
                bool isEmpty = rowTxt.Trim().Length == 0;
                bool IsWriteLine = false;
                bool newCell = false;
                // The baseline's bounding box supplies the left, right, top and bottom used below.
                Rectangle newCellRectangle = renderInfo.GetBaseline().GetBoundingRectangle();
                if (!isEmpty)
                {
                    // The row break check also runs before the first header: rowY is zero then, so
                    // only the comparison with the previous glyph's bottom applies.
                    if (newCellRectangle.GetTop() < rowY || (result.Length == 0 && newCellRectangle.GetTop() < lastCellRectangle.GetBottom()))
                    {
                        IsWriteLine = true;
                        // At the header's line break, the last header cell's rectangle is added
                        // and the page switches to data rows.
                        if (isHeadRow)
                        {
                            isHeadRow = false;
                            isDataRow = true;
                            cellRect.Add(lastCellRectangle);
                        }
                        int position = GetCellPosition(lastCellRectangle);

                        // Before the header, pending text is not stored, and rowTxt is cleared
                        // below, so text above the table is dropped.
                        if (isHeadRow || isDataRow)
                        {
                            if (strLine.Count > position && strLine[position] == "" && rowTxt != "")
                            {
                                strLine[position] = rowTxt;
                            }
                            else
                            {
                                strLine.Add(rowTxt);
                            }
                        }
                        rowTxt = string.Empty;
                        // The new chunk's bottom becomes the next row's reference.
                        rowY = newCellRectangle.GetBottom();
                    }
                    else if (newCellRectangle.GetLeft() - lastCellRectangle.GetRight() > 4)
                    {
                        // A gap of more than 4 units between this chunk's left and the previous
                        // chunk's right opens a new cell.
                        newCell = true;
                    }
                }

                if (isDataRow && IsWriteLine)
                {
                    // On this page, result is empty until the header row is written, so that row
                    // gets column titles.
                    if (result.Length == 0)
                    {
                        // Header row titles are inserted in reverse, so the final order is
                        // account, then name.
                        strLine.Insert(0, "帐户名称");
                        strLine.Insert(0, "帐号");
                    }
                    else
                    {
                        // Data rows take whichever name and account were captured last, possibly
                        // on an earlier page.
                        strLine.Insert(0, name ?? "");
                        strLine.Insert(0, account ?? "");
                    }

                    result.AppendLine(string.Join(",", strLine));
                    // A new list starts the next row. The written list is not reused.
                    this.strLine = new List<string>();
                }

                string text = renderInfo.GetText();

                rowTxt += text;

                // Commas are removed so a value cannot split into extra output columns.
                rowTxt = rowTxt.Replace(",", "");

                // Both are tried on the same row text; the name stops where the account label
                // starts.
                if (Regex.IsMatch(rowTxt, nameRule))
                {
                    name = Regex.Match(rowTxt, nameRule).Groups["账户名称"]?.Value?.Trim();
                }
                if (Regex.IsMatch(rowTxt, accountRule))
                {
                    // The account match is stored each time it is found, even when the digits are
                    // still missing.
                    account = Regex.Match(rowTxt, accountRule).Groups["账号"]?.Value?.Trim();
                }

                // Contains rather than equality, so any accumulated text holding "交易日期" restarts
                // the header and discards what preceded it.
                if (rowTxt.Contains("交易日期"))
                {
                    isHeadRow = true;
                    newCell = true;
                    lastCellRectangle = newCellRectangle;
                    // The trailing space is what the header branch below cuts off for this first
                    // cell, leaving exactly "交易日期".
                    rowTxt = "交易日期 ";
                    text = "";
                    rowY = newCellRectangle.GetBottom();
                }

                // In the header, each gap closes a cell. The previous chunk's rectangle is stored
                // as that column's position.
                if (isHeadRow && newCell)
                {
                    cellRect.Add(lastCellRectangle);

                    // Drops the new chunk, or one character when there is none; for the first header
                    // cell this is the padding space set just above.
                    strLine.Add(rowTxt.Substring(0, rowTxt.Length - Math.Max(1, text.Replace(",", "").Length)));
                    // The chunk that opened the new cell starts the next header cell.
                    rowTxt = text;
                }
                if (isDataRow && newCell)
                {
                    // Column of the chunk that opened the new cell; -1 adds no padding below.
                    int position = GetCellPosition(newCellRectangle);

                    while (strLine.Count <= position)
                    {
                        strLine.Add("");
                    }

                    // Column of the last chunk of the finished cell.
                    int lastPostion = GetCellPosition(lastCellRectangle);

                    // The finished cell goes into the previous glyph's column when that is empty,
                    // otherwise the next column or the current one.
                    if (lastPostion >= 0 && strLine[lastPostion] == "")
                    {
                        strLine[lastPostion] = rowTxt.Substring(0, rowTxt.Length - (text.Length));
                    }
                    else if (position - lastPostion > 1)
                    {
                        // Example: previous chunk in column 2 and new chunk in column 5 puts the
                        // text in column 3.
                        strLine[lastPostion + 1] = rowTxt.Substring(0, rowTxt.Length - (text.Length));
                    }
                    else
                    {
                        strLine[position] = rowTxt.Substring(0, rowTxt.Length - (text.Length));
                    }

                    // The opening chunk's text carries over as the start of the next cell.
                    rowTxt = text;
                }

                // Updated for every chunk, so the next gap is measured from this chunk's right
                // edge.
                lastCellRectangle = newCellRectangle;
            }

            /// <summary>
            /// Picks a header column from the neighbours in cellRect and returns -1 when neither
            /// side has one. Example: with a chunk spanning x 100 to 120 and header x values 50,
            /// 90, 150, 200, start is 90 (index 1) and end is 150 (index 2), giving 1.
            /// </summary>
            private int GetCellPosition(Rectangle currentRectangle)
            {
                int posiition = -1;

                // cellRect is in header order, left to right, so LastOrDefault and FirstOrDefault
                // give the nearest neighbours on each side.
                Rectangle start = cellRect.Where(T => T.GetX() <= currentRectangle.GetX()).LastOrDefault();
                Rectangle end = cellRect.Where(T => T.GetX() >= currentRectangle.GetX() + currentRectangle.GetWidth()).FirstOrDefault();

                if (start == null && end != null)
                {
                    posiition = cellRect.IndexOf(end);
                }
                else if (start != null && end == null)
                {
                    posiition = cellRect.IndexOf(start);
                }
                else if (start != null && end != null)
                {
                    int startIndex = cellRect.IndexOf(start);
                    int endIndex = cellRect.IndexOf(end);
                    // Equal indexes need one header x at or left of the chunk's start and at or
                    // right of its end, as with a zero-width rectangle.
                    if (startIndex == endIndex)
                    {
                        return startIndex;
                    }
                    posiition = endIndex - startIndex == 1 ? startIndex : endIndex - 1;
                }
                return posiition;
            }

            /// <summary>
            /// Only RENDER_TEXT events are requested, so the cast to TextRenderInfo holds for every
            /// call that passes the check.
            /// </summary>
            public void EventOccurred(IEventData data, EventType type)
            {
                if (type == EventType.RENDER_TEXT)
                {
                    TextRenderInfo renderInfo = (TextRenderInfo)data;
                    RenderText(renderInfo);
                }
            }

            public ICollection<EventType> GetSupportedEvents()
            {
                return new List<EventType>(new[] { EventType.RENDER_TEXT });
            }
        }
        #endregion

    }
}
