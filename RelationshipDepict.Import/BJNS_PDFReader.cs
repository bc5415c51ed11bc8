/*
 * Reads a PDF whose table header holds every word in FlowRule and turns each table row into one
 * comma-joined line. Check records the file path and recognises the header. PageList then opens
 * that path and runs a PDFExtractionStategy on each page, seeding it with the previous page's
 * column rectangles, data-mode flag and last chunk rectangle, and reading them back afterwards.
 * The strategy starts a row when a chunk falls below the current row and a cell at a horizontal
 * gap, and places data cells by comparing x positions with the header cells. GetAllPageLine splits
 * the page texts into lines.
 */
using iText.Kernel.Geom;
using iText.Kernel.Pdf;
using iText.Kernel.Pdf.Canvas.Parser;
using iText.Kernel.Pdf.Canvas.Parser.Data;
using iText.Kernel.Pdf.Canvas.Parser.Listener;
using Newtonsoft.Json;
using RelationshipDepict.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RelationshipDepict.Import
{
    /// <summary>
    /// Reader for a wide transaction table; column layout and row state are carried from page to
    /// page so tables split across pages keep their columns.
    /// </summary>
    public class BJNS_PDFReader : IPDFRule
    {
        private List<string> pagetextlist = new List<string>();
        #region 判断PDF内容


        /// <summary>
        /// Matching is by substring, so a word such as "账号" is also satisfied by longer headings
        /// like "对手账号" on the same line.
        /// </summary>
        private List<string> FlowRule = new List<string>(new string[] { "序号" ,
                                                                            "账号",
                                                                            "账户名",
                                                                            "交易金额",
                                                                            "账户余额",
                                                                            "标记",
                                                                            "期",
                                                                            "交易流水号",
                                                                            "对手账号",
                                                                            "对手户名",
                                                                            "对手开户行",
                                                                            "交易受理行",
                                                                            "摘要代码",
                                                                            "凭证号" ,
                                                                            "交易代码",
                                                                            "交易柜员",
                                                                            "机构代号" });
        private string fileName = string.Empty;

        /// <summary>
        /// 判断内容是否符合
        /// </summary>
        /// <param name="file"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        public bool Check(string file, string content)
        {
            // PageList opens this path, so Check has to run before PageList or GetAllPageLine.
            fileName = file;
            // Splitting on "\n" keeps empty pieces, so blank lines count toward the 100-line
            // limit, and any "\r" left on a line does not affect Contains.
            string[] sp = content.Split("\n".ToArray(), StringSplitOptions.None);
            for (int j = 0; j < 100; j++)
            {
                if (j >= sp.Length)
                    break;
                string linContent = sp[j];
                // All seventeen header words must be on one line; "期" alone matches any date-like
                // heading.
                if (FlowRule.All(T => linContent.Contains(T)))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region 每行

        /// <summary>
        /// 每页
        /// </summary>
        /// <returns></returns>
        public List<string> GetAllPageLine()
        {
            List<string> PageLine = new List<string>();
            // Each call to GetAllPageLine makes PageList reopen and reparse the whole file.
            foreach (string item in PageList())
            {
                // Splits on both CR and LF and drops empty pieces, so the blank line from a page
                // with no pending row disappears. TrimEnd then removes trailing commas, which
                // drops empty cells at the right end of a row.
                foreach (string lineitem in item.Split(Environment.NewLine.ToArray(), StringSplitOptions.RemoveEmptyEntries))
                {
                    // No header filtering here: the header is only emitted once because later
                    // pages start already in data mode.
                    PageLine.Add(lineitem.TrimEnd(','));
                }
            }
            return PageLine;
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
                        // iText numbers pages from 1, so the loop runs 1 to page inclusive.
                        int page = document.GetNumberOfPages();
                        
                        // Column rectangles, data mode and the last glyph position pass to each
                        // page's strategy and are read back afterwards; without this, pages after
                        // the first have no columns.
                        PDFExtractionStategy strategy;
                        // Until a header row has ended, rows are not written, so text before the
                        // "序号" row is dropped.
                        bool isDataRow = false;
                        Rectangle lastCellRectangle = null;
                        List<Rectangle> cellRect = new List<Rectangle>();

                        for (int i = 1; i <= page; i++)
                        {
                            // A fresh strategy gives each page empty output and row buffers. Only
                            // the three values assigned below pass between pages.
                            strategy = new PDFExtractionStategy();
                            strategy.cellRect = cellRect;
                            strategy.isDataRow = isDataRow;
                            strategy.lastCellRectangle = lastCellRectangle;
                            
                            // GetTextFromPage sends every text chunk of the page through
                            // EventOccurred to RenderText and then returns GetResultantText, so
                            // the page's last row is flushed here.
                            result.Add(PdfTextExtractor.GetTextFromPage(document.GetPage(i), strategy));


                            // After the first page this is the same list object handed in above,
                            // so header rectangles found on any page stay in use for all later
                            // pages.
                            cellRect = strategy.cellRect;
                            isDataRow = strategy.isDataRow;
                            lastCellRectangle = strategy.lastCellRectangle;
                            
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and the pages read so far are returned, so a partly read
                // file yields partial output.
                Miverio.IA.Infrastructure.Core.LoggerHelper.ShowLocalError(ex, "");
            }
            return result;
        }
        #endregion

        #region pdf Reader

        /// <summary>
        /// Text-extraction listener that rebuilds table rows from chunk positions. One instance
        /// serves one page, and the internal fields let PageList seed and read back state between
        /// pages.
        /// </summary>
        public class PDFExtractionStategy : ITextExtractionStrategy, IEventListener
        {
            /// <summary>
            /// Finished rows for this page, one comma-joined line each.
            /// </summary>
            private StringBuilder result = new StringBuilder();

            /// <summary>
            /// Cells of the row being built. In data rows the indexes follow the header columns in
            /// cellRect.
            /// </summary>
            private List<string> strLine = new List<string>();
            
            /// <summary>
            /// Header cell rectangles in left-to-right order. GetCellPosition maps an x position to
            /// a column with them.
            /// </summary>
            internal List<Rectangle> cellRect = new List<Rectangle>();

            /// <summary>
            /// Becomes true when the header row ends. From then on, each row break writes a line to
            /// result.
            /// </summary>
            internal bool isDataRow;
            /// <summary>
            /// Set by the "序号" chunk and cleared at the header's line break.
            /// </summary>
            private bool isHeadRow;
            /// <summary>
            /// Text of the cell being collected, with commas removed.
            /// </summary>
            private string rowTxt = string.Empty;
            /// <summary>
            /// Bottom of the current row; a chunk lower than this starts a new row. PageList does
            /// not carry it between pages, so it starts at 0 on each page.
            /// </summary>
            internal float rowY;
            /// <summary>
            /// The first row baseline on a continued page is taken once, from the first glyph after
            /// text has begun, so rows align with the new page's coordinates.
            /// </summary>
            private bool isLoaded = true;
            /// <summary>
            /// Baseline rectangle of the previous chunk. Cell gaps are measured from its right
            /// edge.
            /// </summary>
            internal Rectangle lastCellRectangle;

            /// <summary>
            /// The pending cell is appended at the end without a column lookup. When nothing is
            /// pending and strLine is empty, the line added is blank.
            /// </summary>
            public string GetResultantText()
            {
                if (isDataRow && rowTxt.Length > 0)
                {
                    strLine.Add(rowTxt);
                    rowTxt = string.Empty;
                }

                result.AppendLine(string.Join(",", strLine));
                return result.ToString();
            }

            /// <summary>
            /// Handles one chunk in three steps. It first decides whether the chunk starts a row or
            /// a cell. It then appends the chunk's text. Last, it files the finished cell into the
            /// header or into a data column.
            /// </summary>
            public void RenderText(TextRenderInfo renderInfo)
            {
                // Unlike the other readers, whitespace-only text counts as non-empty here.
                bool isEmpty = rowTxt.Length == 0;
                bool IsWriteLine = false;
                bool newCell = false;
                // The baseline's bounding box gives the chunk's left, right and bottom in page
                // units.
                Rectangle newCellRectangle = renderInfo.GetBaseline().GetBoundingRectangle();
                if (result.Length == 0&&!isEmpty&&isDataRow&&isLoaded)
                {
                    rowY = newCellRectangle.GetBottom();
                    isLoaded = false;
                }
                // Breaks are only tested while text is pending. So the first chunk after a row or
                // cell break never opens another cell.
                if (!isEmpty)
                {
                    // A new row starts when a glyph's bottom is below the current row's bottom.
                    if (newCellRectangle.GetBottom() < rowY)
                    {
                        IsWriteLine = true;
                        // The header's last cell has no following gap. Its rectangle and text are
                        // therefore added here, at the line break.
                        if (isHeadRow)
                        {
                            isHeadRow = false;
                            isDataRow = true;
                            cellRect.Add(lastCellRectangle);
                            strLine.Add(rowTxt);
                        }
                        else if (isDataRow)
                        {
                            // In a data row, the text pending at the break is appended after the
                            // existing cells rather than placed by column.
                            strLine.Add(rowTxt);
                        }

                        rowTxt = string.Empty;
                        // The new chunk's bottom becomes the reference for detecting the next row.
                        rowY = newCellRectangle.GetBottom();
                    }
                    else if (newCellRectangle.GetLeft() - lastCellRectangle.GetRight() > 2)
                    {
                        // A gap of more than 2 units between this chunk's left and the previous
                        // chunk's right opens a new cell.
                        newCell = true;
                    }
                }

                // The header row is written here too, because isDataRow was set just above when
                // the header ended.
                if (isDataRow && IsWriteLine)
                {
                    result.AppendLine(string.Join(",", strLine));
                    this.strLine = new List<string>();
                }

                string text = renderInfo.GetText();

                rowTxt += text;

                // Commas are stripped because the output uses them as separators.
                rowTxt = rowTxt.Replace(",", "");
                // "序号" begins the header; the Substring below cuts nothing from it.
                if (rowTxt.Contains("序号"))
                {
                    isHeadRow = true;
                    newCell = true;
                    lastCellRectangle = newCellRectangle;
                    rowY = newCellRectangle.GetBottom();
                    // Any text gathered before "序号" is dropped, so the first header cell starts
                    // clean.
                    rowTxt = "序号";
                    text = "";
                }
                // Length of the new chunk without commas, used to cut that chunk off the end of
                // rowTxt.
                int textLength = text.Replace(",", "").Length;

                // In the header, each gap closes a cell. The previous chunk's rectangle marks the
                // column, and the text before the new chunk becomes the title.
                if (isHeadRow && newCell)
                {
                    cellRect.Add(lastCellRectangle);
                    strLine.Add(rowTxt.Substring(0, rowTxt.Length - textLength));

                    rowTxt = text;
                }
                if (isDataRow && newCell)
                {
                    // Padding makes the new chunk's column a valid index. A -1 position adds
                    // nothing.
                    int position = GetCellPosition(newCellRectangle);
                    while (strLine.Count <= position)
                    {
                        strLine.Add("");
                    }
                    int lastPostion = GetCellPosition(lastCellRectangle);

                    // A -1 index from GetCellPosition is never used as a list index here.
                    if (lastPostion >= 0 && strLine.Count > lastPostion && strLine[lastPostion] == "")
                    {
                        // Every cell drops the trailing text of the glyph run that opened the
                        // next cell.
                        strLine[lastPostion] = rowTxt.Substring(0, rowTxt.Length - textLength);
                    }
                    else if (position - lastPostion > 1)
                    {
                        // When the gap skips columns, the text goes to the column right after the
                        // previous chunk's column.
                        strLine[lastPostion + 1] = rowTxt.Substring(0, rowTxt.Length - textLength);
                    }
                    else if (position >= 0)
                    {
                        // Otherwise the text goes to the column of the chunk that opened the new
                        // cell.
                        strLine[position] = rowTxt.Substring(0, rowTxt.Length - textLength);
                    }

                    // The chunk that opened the new cell becomes the start of the next cell's
                    // text.
                    rowTxt = text;
                }

                // Recorded for every chunk, including chunks that only extend the current cell.
                lastCellRectangle = newCellRectangle;
            }

            /// <summary>
            /// The column comes from the rectangle's neighbours in cellRect: the last header
            /// rectangle starting at or left of its x, and the first starting at or right of its
            /// right edge. It is -1 when neither exists, for example while cellRect is empty.
            /// </summary>
            private int GetCellPosition(Rectangle currentRectangle)
            {
                int posiition = -1;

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
                    if (startIndex == endIndex)
                    {
                        return startIndex;
                    }
                    // Example: start 1, end 2 gives 1; start 1, end 4 gives 3.
                    posiition = endIndex - startIndex == 1 ? startIndex : endIndex - 1;
                }
                return posiition;
            }

            public void EventOccurred(IEventData data, EventType type)
            {
                if (type == EventType.RENDER_TEXT)
                {
                    TextRenderInfo renderInfo = (TextRenderInfo)data;
                    RenderText(renderInfo);
                }
            }

            /// <summary>
            /// Only text-render events are requested, so EventOccurred's cast to TextRenderInfo
            /// always receives that type.
            /// </summary>
            public ICollection<EventType> GetSupportedEvents()
            {
                return new List<EventType>(new[] { EventType.RENDER_TEXT });
            }
        }
        #endregion
    }
}
