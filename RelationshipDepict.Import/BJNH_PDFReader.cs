/*
 * Recognises one bank's PDF statement by its column header and turns the PDF into text lines.
 * Check must run first, because it stores the path that GetAllPageLine opens. Check passes when a
 * line among the first 100 lines of already extracted text holds every header keyword.
 * GetAllPageLine appends each page's text to a list kept by the instance, and PageList splits that
 * list into non-empty lines. The nested strategy rebuilds rows from text positions, using the
 * header cells' X coordinates as column markers.
 */
using System.Collections.Generic;
using System.Linq;
using iTextSharp.text.pdf;
using iTextSharp.text.pdf.parser;
using System;
using System.Text;
using Miverio.IA.Client.Windows;
using System.util;

namespace RelationshipDepict.Import
{
    public class BJNH_PDFReader : IPDFRule
    {
        /// <summary>
        /// Page texts are appended and never cleared, so calling GetAllPageLine twice repeats every
        /// page, and PageList returns nothing before the first call.
        /// </summary>
        private List<string> pagetextlist = new List<string>();

        /// <summary>
        /// Keywords are matched as substrings, so a short entry such as 期 is satisfied by the
        /// header cell 交易日期.
        /// </summary>
        private List<string> FlowRule = new List<string>() { "序号" ,"账号" ,"账户名" ,"交易金额" ,"账户余额" ,"标记" ,"期" ,"交易流水号" ,"对手账号" ,"对手户名",
        "对手开户行","交易受理行","摘要代码","凭证号","交易代码","交易柜员","机构代号"};

        private string fileName =string.Empty;
        /// <summary>
        /// 检查内容是否符合规则
        /// </summary>
        /// <param name="file"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        public bool Check(string file,string content)
        {
            fileName = file;
            string[] lineContents = content.Split('\n');
            // At most 100 lines are inspected, fewer when the content is shorter, and no matching
            // line gives false.
            for (int j = 0; j < 100; j++)
            {
                if (j >= lineContents.Length)
                {
                    break;
                }
                string linContent = lineContents[j];
                // Every keyword must be on this one line, so a header wrapped over two lines is
                // not recognised.
                if (FlowRule.All(T=>linContent.Contains(T)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 获取所有行
        /// </summary>
        /// <returns></returns>
        public List<string> GetAllPageLine()
        {
            try
            {
                PdfReader reader = new PdfReader(fileName);
                {
                    int pageCount = reader.NumberOfPages;
                    // iTextSharp numbers pages from 1, so the loop runs from 1 to NumberOfPages
                    // inclusive.
                    for (int i = 1; i <= pageCount; i++)
                    {
                        PDFExtractionStategy pdfStratgy = new PDFExtractionStategy();
                        // The two-argument overload extracts with the library's default
                        // location-based strategy.
                        pagetextlist.Add(PdfTextExtractor.GetTextFromPage(reader, i));
                    }
                }
                reader.Close();
            }
            catch (Exception ex)
            {
                // A failure, such as an empty path when Check was not called, is logged, and any
                // pages added before it are still returned.
                ExceptionHelper.CatchAndLog(ex);
            }

            return pagetextlist;
        }

        /// <summary>
        /// 页列表
        /// </summary>
        /// <returns></returns>
        public List<string> PageList()
        {
            System.Collections.Generic.List<string> lines = new System.Collections.Generic.List<string>();
            foreach (var item in pagetextlist)
            {
                // Splitting on both '\r' and '\n' with empty entries removed means a CRLF pair
                // leaves no blank entry, and blank lines are dropped.
                var strLine = item.Split(Environment.NewLine.ToArray(), StringSplitOptions.RemoveEmptyEntries);
                foreach (var line in strLine)
                {                   
                      lines.Add(line);                   
                }
            }
            return lines;
        }

        /// <summary>
        /// 智能BJNH_PD
        /// </summary>
        public class PDFExtractionStategy : ITextExtractionStrategy
        {         

            StringBuilder AllLines = new StringBuilder();

            private List<string> strLine = new List<string>();

            private float headerY;

            private int cellIndex;

            /// <summary>
            /// Maps the header cell's order, counted from 1, to its X; RenderText adds an entry
            /// each time a header label is completed.
            /// </summary>
            Dictionary<int, float> cellPosition = new Dictionary<int, float>();

            private List<string> headerRule = new List<string>() { "序号", "账号", "账户名", "交易金额", "账户余额", "借贷标记", "交易日期",
            "交易流水号","对手账号" ,"对手户名" ,"对手开户行" , "交易受理行" ,"摘要代码" ,"凭证号" ,"交易代码" ,"交易柜员" ,"机构代号" };

            /// <summary>
            /// This starts above any real Y, so the first run opens a new line; PDF Y grows upward,
            /// so each lower line has a smaller Y.
            /// </summary>
            private float lineY = 10000;

            /// <summary>
            /// Column index of the current run, counted from 1 and reset to 1 on every new line.
            /// </summary>
            private int newRunIdx = 1;

            private string runText = string.Empty;

            /// <summary>
            /// 每行的统计
            /// </summary>
            private string rowText = string.Empty;

            private System.util.RectangleJ rectangle;

            /// <summary>
            /// Acts only after all header positions are known. Keys run from 1 to the header count,
            /// and newRunIdx is at least 2 after the increment, so both neighbour lookups exist
            /// whenever newRunIdx is below the count. Example: after the first block of a line,
            /// newRunIdx becomes 2 and positions 1 and 3 are compared.
            /// </summary>
            public void BeginTextBlock()
            {
                // 一次TJ的文本符条记录一次起始
                if (rectangle != null && cellPosition.Count == headerRule.Count)
                {
                    newRunIdx++;


                    rowText += ",";

                    if (newRunIdx < cellPosition.Count)
                    {
                        if (rectangle.X > cellPosition[newRunIdx - 1] && rectangle.X < cellPosition[newRunIdx + 1]
                            && rectangle.Y != lineY)
                        {
                            // Here the last run lies between the neighbouring header cells on a
                            // different Y, so the index is stepped back and the block is treated
                            // as the same column; the comma added above stays.
                            newRunIdx--;
                            return;

                        }
                    }
                }
            }

            public void EndTextBlock()
            {
            }

            public string GetResultantText()
            {
                return AllLines.ToString();
            }

            public void RenderImage(ImageRenderInfo renderInfo)
            {
                return;
            }

            public void RenderText(TextRenderInfo renderInfo)
            {
                // The ascent line's bounding box gives the run's X and Y, used for line and column
                // detection.
                rectangle = renderInfo.GetAscentLine().GetBoundingRectange();
                // ASCII commas in the text become full-width commas so that the plain comma stays
                // reserved as the cell separator.
                string str = renderInfo.GetText().Replace(",", "，");
                // A smaller Y means a lower line: the finished row is stored only once the header
                // has been seen, and the row state resets. Runs at equal or higher Y join the
                // current row.
                if (rectangle.Y < lineY)
                {
                    if (headerY != 0) { strLine.Add(rowText.TrimEnd()); }
                    lineY = rectangle.Y;
                    newRunIdx = 1;
                    rowText = string.Empty;
                }
                rowText += str;
                // On the header row, the text after the last comma is checked against the labels,
                // and a match closes the cell. Example: "序号,账" plus the run "号" gives "账号", so the
                // row becomes "序号,账号," and the X of that run is stored as position 2.
                if (rowText.Contains("序号")) {
                    headerY = rectangle.Y;

                    int index = rowText.LastIndexOf(",");
                    // With no comma yet, LastIndexOf gives -1 and the whole row text is checked,
                    // as for the first label.
                    index = index < 0 ? 0 : index + 1;
                    string findText = rowText.Substring(index);
                    if (headerRule.Contains(findText))
                    {
                        rowText += ",";
                        cellIndex++;
                        cellPosition.Add(cellIndex, rectangle.X);
                    }
                }
            }
        }
    }
}
