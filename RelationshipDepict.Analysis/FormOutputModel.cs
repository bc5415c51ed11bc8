/*
 * Writes the rows of a Telerik grid to an .xlsx file that the user picks in a save dialog. Each
 * grid column's header becomes the sheet header, and its binding path names a property of T that
 * is read by reflection. OutputForm first pairs headers with binding paths, then builds the
 * workbook and its three shared styles, writes one row per item, widens columns from the longest
 * cell text, and saves. Values can be cut down per header by a regular expression through
 * GetRegexResult. Any failure is caught, shown to the user and logged.
 */
using Miverio.IA.Client.Windows;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.HSSF.Record;
using NPOI.XSSF.UserModel;
using NPOI.XSSF.Util;
using Telerik.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using NPOI.POIFS.FileSystem;
using NPOI.SS.UserModel;
using System.Text.RegularExpressions;
using Color = System.Drawing.Color;
using HorizontalAlignment = NPOI.SS.UserModel.HorizontalAlignment;
using BorderStyle = NPOI.SS.UserModel.BorderStyle;

namespace RelationshipDepict.Analysis
{
    /// <summary>
	/// 将rad表格导出为excel
	/// </summary>
	public class FormOutputModel<T> where T : class
    {
       
        /// <summary>
        /// Excel输出
        /// </summary>
        /// <param name="columns">GridView表头列</param>
        /// <param name="ItemsSource">GridView内容列表</param>
        /// <param name="sheetName">工作铺名称</param>
        /// <param name="formatDic">自定义格式</param>
        public void OutputForm(GridViewColumnCollection columns, IEnumerable<T> ItemsSource, string sheetName, Dictionary<string,string> formatDic)
        {
            try
            {
                Type t = typeof(T);
                // Each entry pairs header text (Item1) with a property path (Item2), with empty
                // strings in place of null; an entry's position in the list is also its sheet
                // column index.
                List<Tuple<string, string>> headerMap = new List<Tuple<string, string>>();

                foreach (var item in columns)
                {
                    string header = item.Header?.ToString();
                    // Only bound columns carry a binding; any other column keeps an empty path, so
                    // its data cells stay blank apart from column 0.
                    var binding = (item as GridViewBoundColumnBase)?.DataMemberBinding;
                    if (binding == null)
                    {
                        headerMap.Add(new Tuple<string, string>(string.IsNullOrEmpty(header) ? "" : header, ""));
                    }
                    else
                    {
                        // The path is later looked up as a single property name on T, so a dotted
                        // path matches no property and leaves the cell empty.
                        string bindingPath = binding.Path?.Path;
                        headerMap.Add(new Tuple<string, string>(string.IsNullOrEmpty(header) ? "" : header, string.IsNullOrEmpty(bindingPath) ? "" : bindingPath));
                    }
                }
                SaveFileDialog sfd = new SaveFileDialog();
                sfd.Filter = "Excel文件|*.xlsx";
                // On cancel nothing is written and no message appears.
                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    string name = sfd.FileName;

                    XSSFWorkbook workbook = new XSSFWorkbook();
                    XSSFSheet sheet = (XSSFSheet)workbook.CreateSheet(sheetName);
                    XSSFCellStyle headerStyle = CreateHeaderStyle(workbook);  //设置表头样式
                    XSSFCellStyle cellStyle = CreateCellStyle(workbook);  //设置单元格样式
                    XSSFCellStyle cellBackgroundStyle = CreateCellBackgroundStyle(workbook);  //设置单元格背景色样式
                    // FileMode.Create truncates an existing file; a file held open by another
                    // program can make this throw, which the catch block turns into the
                    // file-in-use message.
                    using (FileStream fs = new FileStream(name, FileMode.Create))
                    {
                        IRow rowHeader = sheet.CreateRow(0);
                        for (int i = 0; i < headerMap.Count; i++)
                        {
                            ICell cell = rowHeader.CreateCell(i);
                            cell.SetCellValue(headerMap[i].Item1);
                            // Widths are in 1/256 of a character: column 0 gets 5 characters, the
                            // rest 10, and the data pass may change them later.
                            if (i == 0)
                            {
                                sheet.SetColumnWidth(i, 5 * 256);
                            }
                            else
                            {
                                sheet.SetColumnWidth(i, 10 * 256);
                            }

                            cell.CellStyle = headerStyle;
                        }
                        // Row height is in twentieths of a point, so 500 is 25 points.
                        rowHeader.Height = 500;
                        // index is both the sheet row and the sequence number shown in column 0;
                        // it starts at 1 because row 0 holds the headers.
                        int index = 1;
                        // Maps column index to the largest byte count seen in that column's data
                        // cells; header text is not counted.
                        Dictionary<int, int> LengthMap = new Dictionary<int, int>();

                        //对每一行数据的
                        foreach (var item in ItemsSource)
                        {
                            IRow row = sheet.CreateRow(index);
                            for (int j = 0; j < headerMap.Count; j++)
                            {
                                ICell cell = row.CreateCell(j);
                                // Column 0 always shows the sequence number, whatever its header
                                // or binding: the first item gets 1, the second 2.
                                if (j == 0)
                                {
                                    cell.SetCellValue(index);
                                    continue;
                                }
                                string cvalue = "";
                                if (!string.IsNullOrEmpty(headerMap[j].Item2))
                                {
                                    PropertyInfo propertyInfo = t.GetProperty(headerMap[j].Item2);
                                    if (propertyInfo != null)
                                    {
                                        var value = propertyInfo.GetValue(item);
                                        if (value != null)
                                        {
                                            // formatDic is keyed by header text, not by binding
                                            // path, and its value is a regex pattern; without an
                                            // entry the value is written with plain ToString.
                                            if(formatDic.TryGetValue(headerMap[j].Item1, out string regex))
                                            {
                                                if (value is DateTime?)
                                                {
                                                    DateTime? dt = value as DateTime?;
                                                    if (dt.HasValue)
                                                    {
                                                        // Dates are first printed as yyyy-MM-dd HH:mm:ss so
                                                        // the pattern works on fixed text; for example, a
                                                        // pattern of ^.{10} keeps only the date part.
                                                        cvalue = GetRegexResult(dt.Value.ToString("yyyy-MM-dd HH:mm:ss"), regex);
                                                    }
                                                }
                                                else if (value is DateTime)
                                                {
                                                    DateTime dt = (DateTime)value;
                                                    cvalue = GetRegexResult(dt.ToString("yyyy-MM-dd HH:mm:ss"), regex);
                                                }
                                                else if (value is double)
                                                {
                                                    // A double takes the N format instead of the regex:
                                                    // grouped thousands and two decimals, so 1234.5
                                                    // gives 1,234.50 where the culture uses a comma
                                                    // separator.
                                                    double d = (double)value;
                                                    cvalue = string.Format("{0:N}", d);
                                                }
                                                else
                                                {
                                                    cvalue = GetRegexResult(value.ToString(), regex);
                                                }
                                            }
                                            else
                                            {
                                                cvalue = value.ToString();
                                            }
                                        }
                                    }
                                }
                                // Apart from column 0, every cell is written as text, numbers
                                // included.
                                cell.SetCellValue(cvalue);
                            }
                            foreach (ICell cell in row.Cells)
                            {
                                // Width is measured in bytes under Encoding.Default, so a
                                // character that encodes to several bytes counts as several, which
                                // widens columns holding such text.
                                int length = Encoding.Default.GetByteCount(cell.ToString());
                                if (!LengthMap.ContainsKey(cell.ColumnIndex))
                                {
                                    LengthMap.Add(cell.ColumnIndex, length);
                                }
                                else
                                {
                                    if (LengthMap[cell.ColumnIndex] < length)
                                    {
                                        LengthMap[cell.ColumnIndex] = length;
                                    }
                                }

                                //设置单元格背景色
                                if (index % 2 != 0)
                                {
                                    cell.CellStyle = cellBackgroundStyle;
                                }
                                else
                                {
                                    cell.CellStyle = cellStyle;
                                }
                            }
                            index++;

                        }
                        foreach (var key in LengthMap.Keys)
                        {
                            // Only columns whose longest text exceeds 5 bytes are resized, to that
                            // length plus one: a longest of 12 bytes gives 13 characters. A column
                            // preset to 10 can therefore shrink, so 7 bytes gives 8.
                            if (LengthMap[key] > 5)
                            {
                                sheet.SetColumnWidth(key, (LengthMap[key] + 1) * 256);
                            }
                        }
                        // Writing inside the using block saves the workbook before the stream
                        // closes; the success message is shown only after that.
                        workbook.Write(fs);
                    }
                    ToolDialog.ShowInfo($"文件导出成功");
                }
            }
            catch (Exception e)
            {
                // The file-in-use case is recognised by searching the exception message for
                // localised text, so it depends on the system's message language; any other
                // failure gets the generic message.
                if (e.Message.IndexOf("正由另一进程使用，因此该进程无法访问此文件") != -1)
                {
                    ToolDialog.ShowInfo($"文件已被打开,无法导出!");
                }
                else
                {
                    ToolDialog.ShowInfo($"导出异常!");
                }
                // Logging happens after the message box returns.
                ExceptionHelper.CatchAndLog(e);
            }
        }
        /// <summary>
        /// 正则获取数据
        /// </summary>
        private string GetRegexResult(string input, string regexStr)
        {
            // A new Regex is built on each call; an invalid pattern throws, and OutputForm's catch
            // then ends the whole export.
            Regex reg = new Regex(regexStr);
            Match mat = reg.Match(input);
            if (mat.Success)
            {
                return mat.Value;
            }
            // No match yields an empty string, so a pattern that doesn't fit the value blanks the
            // cell.
            return "";
        }

        /// <summary>
        /// 创建单元格背景色样式
        /// </summary>
        private static XSSFCellStyle CreateCellBackgroundStyle(XSSFWorkbook workbook)
        {
            // Each style is created once per export and shared by every cell that uses it.
            XSSFCellStyle cellStyle = (XSSFCellStyle)workbook.CreateCellStyle();
            //居中显示
            cellStyle.Alignment = HorizontalAlignment.Center;   //水平居中
            //加边框
            cellStyle.BorderBottom = BorderStyle.Thin;
            cellStyle.BorderLeft = BorderStyle.Thin;
            cellStyle.BorderRight = BorderStyle.Thin;
            cellStyle.BorderTop = BorderStyle.Thin;
            // Border colours are given as palette indexes, and the same index is used by all three
            // styles.
            cellStyle.BottomBorderColor = 30;
            cellStyle.LeftBorderColor = 30;
            cellStyle.RightBorderColor = 30;
            cellStyle.TopBorderColor = 30;
            cellStyle.VerticalAlignment = VerticalAlignment.Center;
            return cellStyle;
        }

        /// <summary>
        /// 创建单元格样式
        /// </summary>
        private static XSSFCellStyle CreateCellStyle(XSSFWorkbook workbook)
        {
            XSSFCellStyle cellStyle = (XSSFCellStyle)workbook.CreateCellStyle();
            //居中显示
            cellStyle.Alignment = HorizontalAlignment.Center;   //水平居中
            cellStyle.VerticalAlignment = VerticalAlignment.Center; //垂直居中
            //加边框
            cellStyle.BorderBottom = BorderStyle.Thin;
            cellStyle.BorderLeft = BorderStyle.Thin;
            cellStyle.BorderRight = BorderStyle.Thin;
            cellStyle.BorderTop = BorderStyle.Thin;
            cellStyle.BottomBorderColor = 30;
            cellStyle.LeftBorderColor = 30;
            cellStyle.RightBorderColor = 30;
            cellStyle.TopBorderColor = 30;
            return cellStyle;
        }

        /// <summary>
        /// 创建表头样式
        /// </summary>
        private static XSSFCellStyle CreateHeaderStyle(XSSFWorkbook workbook)
        {
            XSSFCellStyle headerStyle = (XSSFCellStyle)workbook.CreateCellStyle();
            //表头样式
            //居中显示
            headerStyle.Alignment = HorizontalAlignment.Center;   //水平居中
            headerStyle.VerticalAlignment = VerticalAlignment.Center; //垂直居中
            //表头背景色
            headerStyle.FillForegroundColor = 44; //设置背景色
            // A solid fill pattern is needed for the foreground colour index to show as the header
            // background.
            headerStyle.FillPattern = FillPattern.SolidForeground;
            //表头字体
            IFont headFont = workbook.CreateFont();
            // FontHeight is in twentieths of a point, so 14 * 14 = 196 gives a 9.8 point font.
            headFont.FontHeight = 14 * 14;   //设置字体大小
            //表头加框
            headerStyle.BorderBottom = BorderStyle.Thin;
            headerStyle.BorderLeft = BorderStyle.Thin;
            headerStyle.BorderRight = BorderStyle.Thin;
            headerStyle.BorderTop = BorderStyle.Thin;
            headerStyle.BottomBorderColor = 30;
            headerStyle.LeftBorderColor = 30;
            headerStyle.RightBorderColor = 30;
            headerStyle.TopBorderColor = 30;
            //设置表头为加粗模式
            headFont.IsBold = true;
            // The header style takes the bold font here; the data styles set no font and keep the
            // workbook default.
            headerStyle.SetFont(headFont);
            return headerStyle;
        }
    }
}
