/*
 * Recognises a bank statement PDF by its header labels and flattens its transaction tables into
 * comma-separated lines. Check stores the file name, so it must run before PageList or
 * GetAllPageLine. Those methods open the file with iTextSharp and extract each page through a new
 * PDFExtractionStategy. The strategy works out columns from text positions and prefixes each row
 * with the account and name read from the page. GetAllPageLine then joins the pages, dropping
 * repeated transaction header rows.
 */
using iTextSharp.text.pdf.parser;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Miverio.IA.Client.Windows;
using iTextSharp.text.pdf;
using System.Text.RegularExpressions;

namespace RelationshipDepict.Import
{
    public class HY_PDFReader : IPDFRule
    {

        /// <summary>
        /// Check accepts the content only when every label in one of these lists appears in a
        /// single line.
        /// </summary>
        private List<string> AccountRule = new List<string> { "截止时", "账号", "账户名称", "账户类型", "币种", "账户状态", "存单序号", "开户日", "到期日", "销户日",
        "开户机构", "账面余额", "可用余额" };
        private List<string> FlowRule = new List<string> { "交易时间", "交易类型", "交易币种", "借方交易金额", "贷方交易金额", "余额", "经办柜员", "经办机构",
         "摘要","交易对手账号","交易对手名称"};

        /// <summary>
        /// Splits on '\n' and looks at no more than the first 100 lines; a single line holding all
        /// flow labels or all account labels is enough.
        /// </summary>
        public bool Check(string file, string content)
        {
            fileName = file;
            var lines = content.Split("\n".ToArray(), StringSplitOptions.None);
            for (var i = 0; i < 100; i++)
            {
                if (i >= lines.Length)
                {
                    break;
                }
                var linContent = lines[i];
                var flowMatched = FlowRule.All(T => linContent.Contains(T));
                if (flowMatched)
                {
                    return true;
                }

                var accountMatched = AccountRule.All(T => linContent.Contains(T));
                if (accountMatched)
                {
                    return true;
                }
            }

            return false;
        }

        private string fileName = string.Empty;
        public List<string> PageList()
        {
            List<string> pageLines = new List<string>();
            try
            {
                // Page numbers in iTextSharp start at 1. Any exception is logged, and the pages
                // extracted so far are returned.
                var reader = new PdfReader(fileName);
                var pageNumber = reader.NumberOfPages;
                for (var i = 1; i <= pageNumber; i++)
                {
                    PDFExtractionStategy strategy = new PDFExtractionStategy();
                    string pageText = PdfTextExtractor.GetTextFromPage(reader, i, strategy);
                    pageLines.Add(pageText);
                }
                reader.Close();
            }
            catch (Exception ex)
            {
                ExceptionHelper.CatchAndLog(ex);
            }
            return pageLines;
        }

        /// <summary>
        /// Splits pages on CR and LF characters, dropping empty entries. Once any line has been
        /// kept, lines that contain the transaction-time label are skipped, so only a header line
        /// that is the first line kept survives. Trailing commas are trimmed from each line.
        /// </summary>
        public List<string> GetAllPageLine()
        {
            List<string> allLines = new List<string>();
            var isAdded = false;
            foreach (var item in PageList())
            {
                var lines = item.Split(Environment.NewLine.ToArray(), StringSplitOptions.RemoveEmptyEntries);
                foreach (var line in lines)
                {
                    //每页，又有账户信息，直接丢弃
                    //只有第一个表头属于的账户信息，不能丢弃
                    if (line.Contains("交易时间") && isAdded)
                    {
                        continue;
                    }
                    if (string.IsNullOrEmpty(line))
                    { continue; }
                    isAdded = true;
                    allLines.Add(line.TrimEnd(','));
                }
            }
            return allLines;
        }

        /// <summary>
        /// Collects cells in two parallel lists: strTemLine holds one text per column, and strLine
        /// holds the output pieces, with comma pieces between them. A row is written to AllLines
        /// only when the first chunk of the next row arrives.
        /// </summary>
        public class PDFExtractionStategy : ITextExtractionStrategy
        {
            bool isBill = false;
            float headerY = 0;
            StringBuilder AllLines = new StringBuilder();
            List<string> strLine = new List<string>();
            List<string> strTemLine = new List<string>();
            /// <summary>
            /// These are static, so the last name and account matched carry over to later pages and
            /// to other instances.
            /// </summary>
            private static string name = string.Empty;
            private static string account = string.Empty;
            List<System.util.RectangleJ> cellPosition = new List<System.util.RectangleJ>();
            int cellIndex = 0;


            string nameRule = "名称:(?<账户名称>.*)";
            string accountRule = @"账号:(?<账号>\w*)";
            string ctxt = string.Empty;
            public void BeginTextBlock()
            {
            }

            public void EndTextBlock()
            {
                // Once the table has started, each text block ends with a comma piece that closes
                // the field.
                if (isBill)
                {
                    strLine.Add(",");
                }
            }

            public string GetResultantText()
            {
                return AllLines.ToString();
            }

            public void RenderImage(ImageRenderInfo renderInfo)
            {
            }

            public void RenderText(TextRenderInfo renderInfo)
            {
                // A chunk at the first recorded boundary position starts a new row once at least
                // two cells are pending, and the pending row is then written. The first row
                // written gets literal account and name labels, as a header; later rows get the
                // account and name last read.
                var pos = renderInfo.GetAscentLine().GetBoundingRectange();
                //第一个单元格没有线
                if (isBill && strTemLine.Count > 1 && cellPosition.First().Y == pos.Y)
                {
                    if (AllLines.Length == 0)
                    {
                        strLine.Insert(0, "帐户名称,");
                        strLine.Insert(0, "帐号,");
                    }
                    else
                    {
                        strLine.Insert(0, name + ",");
                        strLine.Insert(0, account + ",");
                    }
                    AllLines.AppendLine(string.Join("", strLine));
                    strLine = new List<string>();
                    strTemLine = new List<string>();
                }

                // Commas in the text become full-width commas so they cannot add columns to the
                // comma-joined output.
                ctxt = renderInfo.GetText().Replace(",", "，");
                if (Regex.IsMatch(ctxt, nameRule))
                {
                    name = Regex.Match(ctxt, nameRule).Groups[1]?.Value?.Trim();
                }
                else if (Regex.IsMatch(ctxt, accountRule))
                {
                    account = Regex.Match(ctxt, accountRule).Groups[1]?.Value?.Trim();
                }
                // The transaction-time label starts the table, and nothing before it is collected.
                // From then on, each chunk at the label's X, the label included, is recorded as a
                // column boundary.
                if (ctxt == "交易时间")
                {
                    headerY = pos.X;
                    isBill = true;
                }
                if (headerY == pos.X)
                {
                    cellIndex = cellIndex + 1;
                    cellPosition.Add(pos);
                }
                if (!isBill)
                {
                    return;
                }

                //获取行
                var curLineIdx = GetCellPosition(pos);
                // Pads with empty cells and comma pieces until the column index is reached, so
                // skipped columns stay empty.
                while (strTemLine.Count < curLineIdx)
                {
                    strLine.Add(",");
                    strTemLine.Add("");
                }

                // Text that lands in the current last column is appended to that cell, joining the
                // pieces of one cell.
                if (curLineIdx == strTemLine.Count - 1)
                {
                    strTemLine[curLineIdx] = strTemLine[curLineIdx] + ctxt;
                    strLine[strLine.Count - 1] = strLine[strLine.Count - 1] + ctxt;
                }
                else
                {
                    strTemLine.Add(ctxt);
                    strLine.Add(ctxt);
                }

                return;
            }

            /// <summary>
            /// Maps a text box to a column index using the recorded boundaries. -1 is returned
            /// when no boundary matches. With boundaries at Y 10, 50 and 90 and text spanning 55–60, the left
            /// boundary is index 1 and the right is index 2, so the result is 1.
            /// </summary>
            private int GetCellPosition(System.util.RectangleJ pos)
            {
                var leftPos = cellPosition.LastOrDefault(T => T.Y <= pos.Y);
                var rightPos = cellPosition.FirstOrDefault(T => T.Y >= pos.Y + pos.Width);
                int idxLeft = -1;
                if (leftPos == null && rightPos != null)
                {
                    idxLeft = cellPosition.IndexOf(rightPos);
                }
                else if (leftPos != null && rightPos == null)
                {
                    idxLeft = cellPosition.IndexOf(leftPos);
                }
                else if (leftPos != null && rightPos != null)
                {
                    var l = cellPosition.IndexOf(leftPos);
                    var r = cellPosition.IndexOf(rightPos);
                    if (l == r)
                    {
                        return l;
                    }
                    // When one or more boundaries lie between the left and right ones, the column
                    // before the right boundary is used: a left index of 0 and a right index of 2
                    // give 1.
                    idxLeft = r - l == 1 ? l : r - 1;
                }
                if (idxLeft >= 0)
                {
                    return idxLeft;
                }
                return -1;
            }
        }
    }
}
