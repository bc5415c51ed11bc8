/*
 * Recognizes a bank account-statement PDF by its table header and turns each page's table into
 * comma-separated rows. Check records the file path, and PageList reopens that file with iText,
 * running a fresh PDFExtractionStategy on every page; GetAllPageLine then splits the page texts
 * into lines. The strategy rebuilds rows from text-chunk geometry, placing data cells under
 * columns whose rectangles it took from the header row. Customer name, ID number and ID type are
 * kept in static fields and prepended to each row, so Check must run before PageList.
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
    public class CQNS2_PDFReader:IPDFRule
    {
        #region 判断PDF内容

        /// <summary>
        /// A line counts as the statement header only if it contains every one of these titles.
        /// </summary>
        private List<string> AccountRule = new List<string>(new string[] {"账号" ,
                                                                           "一本通账号",
                                                                           "主卡号" ,
                                                                           "顺序号",
                                                                            "币种",
                                                                            "账户余额"});
        /// <summary>
        /// Set by Check and read by PageList; it stays empty until Check has been called.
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
            string[] sp = content.Split("\n".ToArray(), StringSplitOptions.None);
            // Only the first 100 lines are searched, so a header appearing later is not
            // recognized.
            for (int j = 0; j < 100; j++)
            {
                if (j >= sp.Length)
                    break;
                string linContent = sp[j];
                // All titles must share one line; a line holding only some of them does not match.
                if (AccountRule.All(T => linContent.Contains(T)))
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
                        // iText numbers pages from 1, hence the inclusive loop.
                        int page = document.GetNumberOfPages();
                        for (int i = 1; i <= page; i++)
                        {
                            // A new strategy per page keeps its row buffers apart between pages,
                            // but its static name, card and cardType fields persist between
                            // instances.
                            PDFExtractionStategy strategy = new PDFExtractionStategy();
                            result.Add(PdfTextExtractor.GetTextFromPage(document.GetPage(i), strategy));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure the pages read so far are still returned, so a damaged file can yield
                // a partial list.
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
            bool head = false;
            foreach (string item in PageList())
            {
                // Splitting on both '\r' and '\n' while dropping empty entries turns a CRLF pair
                // into one break.
                foreach (string lineitem in item.Split(Environment.NewLine.ToArray(), StringSplitOptions.RemoveEmptyEntries))
                {
                    //表头除第一页其他删除
                    if (lineitem.StartsWith("账户名称,证件号码,证件类型") && head)
                        continue;
                    if (!string.IsNullOrEmpty(lineitem))
                    {
                        // Once any line has been kept, later lines starting with the header titles are
                        // skipped, so only the first page's header survives.
                        head = true;
                        // Trailing commas come from empty trailing cells joined into the row.
                        PageLine.Add(lineitem.TrimEnd(','));
                    }
                }
            }
            return PageLine;
        }

        #region pdf Reader
        /// <summary>
        /// Collects text chunks in render order and rebuilds table rows from their positions;
        /// GetTextFromPage feeds it RENDER_TEXT events and then reads GetResultantText.
        /// </summary>
        public class PDFExtractionStategy : ITextExtractionStrategy, IEventListener
        {
            private StringBuilder result = new StringBuilder();

            /// <summary>
            /// Cells of the row being built, indexed by column.
            /// </summary>
            private List<string> strLine = new List<string>();
            //姓名
            static string name = string.Empty;
            /// <summary>
            /// Name text runs up to the ID-number label, so the label must follow on the same
            /// accumulated row text.
            /// </summary>
            private string nameRule = "客户名称:(?<账户名称>.*)证件号码";
            //卡号
            static string card = string.Empty;
            /// <summary>
            /// Captures digits with an optional trailing X.
            /// </summary>
            private string cardRule = "证件号码:(?<证件号码>\\d+X?)";

            //卡类型
            static string cardType = string.Empty;
            private string typeRule = "证件类型:(?<证件类型>.*)";

            /// <summary>
            /// One rectangle per header column, added left to right; GetCellPosition depends on
            /// this order.
            /// </summary>
            List<Rectangle> cellRect = new List<Rectangle>();
            private bool isDataRow;
            private bool isHeadRow;
            /// <summary>
            /// Text gathered for the current cell since the last cell or row break.
            /// </summary>
            private string rowTxt = string.Empty;
            private Rectangle lastCellRectangle;
            /// <summary>
            /// Bottom of the first chunk of the current row; a chunk whose top lies below it starts
            /// a new row.
            /// </summary>
            internal float rowY;

            public string GetResultantText()
            {
                // Flushes the last cell, which no following chunk has closed.
                if (isDataRow && rowTxt != "")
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
                // Inserting in reverse order leaves name, ID number, ID type as the first three
                // columns.
                strLine.Insert(0, cardType ?? "");
                strLine.Insert(0, card ?? "");
                strLine.Insert(0, name ?? "");
                result.AppendLine(string.Join(",", strLine));
                return result.ToString();
            }

            public void RenderText(TextRenderInfo renderInfo)
            {
                // Row and cell breaks are only tested once some text is pending.
                bool isEmpty = rowTxt.Trim().Length == 0;
                bool IsWriteLine = false;
                bool newCell = false;
                Rectangle newCellRectangle = renderInfo.GetBaseline().GetBoundingRectangle();
                if (!isEmpty)
                {
                    // Before any line is written, a chunk below the previous chunk's bottom also
                    // ends the row.
                    if (newCellRectangle.GetTop() < rowY || (result.Length == 0 && newCellRectangle.GetTop() < lastCellRectangle.GetBottom()))
                    {
                        IsWriteLine = true;
                        // The end of the header row switches to data mode and records the final
                        // header cell's rectangle.
                        if (isHeadRow)
                        {
                            isHeadRow = false;
                            isDataRow = true;
                            cellRect.Add(lastCellRectangle);
                        }
                        int position = GetCellPosition(lastCellRectangle);

                        if (isHeadRow || isDataRow)
                        {
                            // A padded empty slot at the column is filled; otherwise the text is
                            // appended.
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
                        rowY = newCellRectangle.GetBottom();
                    }
                    else if (newCellRectangle.GetLeft() - lastCellRectangle.GetRight() > 4)
                    {
                        // A horizontal gap above 4 units from the previous chunk means a new cell.
                        newCell = true;
                    }
                }

                if (isDataRow && IsWriteLine)
                {
                    // The first line written is the header, so it gets the three column titles
                    // instead of values.
                    if (result.Length == 0)
                    {
                        strLine.Insert(0, "证件类型");
                        strLine.Insert(0, "证件号码");
                        strLine.Insert(0, "账户名称");
                    }
                    else
                    {
                        strLine.Insert(0, cardType ?? "");
                        strLine.Insert(0, card ?? "");
                        strLine.Insert(0, name ?? "");
                    }

                    result.AppendLine(string.Join(",", strLine));
                    this.strLine = new List<string>();
                }

                string text = renderInfo.GetText();

                rowTxt += text;

                // Commas are removed because rows are joined with commas.
                rowTxt = rowTxt.Replace(",", "");

                // Patterns are tested against the accumulated text, so each field is re-captured
                // as more chunks arrive until the row breaks.
                if (Regex.IsMatch(rowTxt, nameRule))
                {
                    name = Regex.Match(rowTxt, nameRule).Groups["账户名称"]?.Value?.Trim();
                }
                if (Regex.IsMatch(rowTxt, cardRule))
                {
                    card = Regex.Match(rowTxt, cardRule).Groups["证件号码"]?.Value?.Trim();
                }
                if (Regex.IsMatch(rowTxt, typeRule))
                {
                    cardType = Regex.Match(rowTxt, typeRule).Groups["证件类型"]?.Value?.Trim();
                }

                // An exact "账号" chunk marks the start of the header row and resets its geometry.
                if (rowTxt == "账号")
                {
                    isHeadRow = true;
                    newCell = true;
                    lastCellRectangle = newCellRectangle;
                    // With text emptied, the header branch below stores all of rowTxt as the first
                    // header cell and restarts rowTxt empty.
                    rowTxt = "账号 ";
                    text = "";
                    rowY = newCellRectangle.GetBottom();
                }

                if (isHeadRow && newCell)
                {
                    cellRect.Add(lastCellRectangle);

                    // The cell text excludes the chunk just added, which begins the next cell.
                    strLine.Add(rowTxt.Substring(0, rowTxt.Length - (text.Length)));
                    rowTxt = text;
                }
                if (isDataRow && newCell)
                {
                    int position = GetCellPosition(newCellRectangle);

                    // Empty slots are padded up to the new chunk's column so cells can be written
                    // by index.
                    while (strLine.Count <= position)
                    {
                        strLine.Add("");
                    }

                    int lastPostion = GetCellPosition(lastCellRectangle);

                    // The finished cell goes to its own column when that slot is empty; if it is
                    // taken and columns were skipped, to the next one; otherwise to the new
                    // chunk's column.
                    if (lastPostion >= 0 && strLine[lastPostion] == "")
                    {
                        strLine[lastPostion] = rowTxt.Substring(0, rowTxt.Length - (text.Length));
                    }
                    else if (position - lastPostion > 1)
                    {
                        strLine[lastPostion + 1] = rowTxt.Substring(0, rowTxt.Length - (text.Length));
                    }
                    else
                    {
                        strLine[position] = rowTxt.Substring(0, rowTxt.Length - (text.Length));
                    }

                    rowTxt = text;
                }

                // Remembered for the gap and row tests on the next chunk.
                lastCellRectangle = newCellRectangle;
            }

            /// <summary>
            /// Maps a chunk to a header column index, or -1 when no header rectangle lies left of
            /// or right of it.
            /// </summary>
            private int GetCellPosition(Rectangle currentRectangle)
            {
                int posiition = -1;

                // start is the rightmost header starting at or before the chunk's left edge; end
                // is the first header starting at or after its right edge.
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
                    // Example: headers at x 10, 100 and 200 and a chunk from x 120 to 150 give
                    // start 1 and end 2, which are adjacent, so the result is 1. With headers at
                    // 10, 100, 200 and 300, a chunk from 120 to 250 gives start 1 and end 3, so
                    // the result is 3 − 1 = 2.
                    posiition = endIndex - startIndex == 1 ? startIndex : endIndex - 1;
                }
                return posiition;
            }

            /// <summary>
            /// Only text events are forwarded; the cast is safe because of this type check.
            /// </summary>
            public void EventOccurred(IEventData data, EventType type)
            {
                if (type == EventType.RENDER_TEXT)
                {
                    TextRenderInfo renderInfo = (TextRenderInfo)data;
                    RenderText(renderInfo);
                }
            }

            /// <summary>
            /// Limits the parser to text-render events.
            /// </summary>
            public ICollection<EventType> GetSupportedEvents()
            {
                return new List<EventType>(new[] { EventType.RENDER_TEXT });
            }
        }
        #endregion
    }
}
