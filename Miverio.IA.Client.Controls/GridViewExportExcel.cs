/*
 * Exports a Telerik RadGridView to files. ExportExcel asks for a path and writes a native xlsx
 * through the grid's own exporter when the name contains ".xlsx". For any other name it writes an
 * HTML table styled by an ElementExporting handler. CreateWorkbook builds an in-memory spreadsheet
 * from the visible bound columns by calling AddHeaderRow, AddDataRows and SetWidthOfColumns in
 * turn, with SetCellStyle applied to the cells. ExportCsv writes the selected rows, or all rows,
 * as CSV text by reading the properties of T whose names match the columns' UniqueName values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media;
using Miverio.IA.Client.Controls.Converter;
using Miverio.IA.Infrastructure.Core;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using Telerik.Windows.Documents.Spreadsheet.Model;
using GridViewColumnCollection = Telerik.Windows.Controls.GridViewColumnCollection;

namespace Miverio.IA.Client.Controls
{
    public class GridViewExportExcel
    {
        /// <summary>
        /// One instance shared by both CSV builders to reformat any value that parses as a date.
        /// </summary>
        public static DateTimeNullToStringEmptyConverter dateTimeNullToStringEmptyConvert = new DateTimeNullToStringEmptyConverter();

        #region 导出Excel

        /// <summary>
        /// Style values shared by the HTML export handler and the workbook builder.
        /// </summary>
        private static Color headerBackground = (Color)ColorConverter.ConvertFromString("#b1dbf6");
        private static Color rowBackground = Colors.White;
        private static Color headerForeground = Colors.Black;
        private static Color rowForeground = Colors.Black;
        private const double DefaultRowHeight = 30;
        private const double DefaultColumnWidth = 94.25;

        /// <summary>
        /// 导出Excel
        /// </summary>
        /// <param name="radGridView"></param>
        public static void ExportExcel(RadGridView radGridView)
        {
            try
            {
                // A grid with no source, or whose source yields no items, counts as empty: the
                // user is alerted and no save dialog opens.
                if (radGridView.ItemsSource == null || (radGridView.ItemsSource != null && radGridView.Items.Count == 0))
                {
                    TORTAVIOMessageBox.Alert("无数据可导出！");
                    return;
                }

                var sfd = new SaveFileDialog { Filter = "xlsx|*.xlsx|xls|*.xls" };
                if (sfd.ShowDialog() == DialogResult.OK)
                {
                    // The choice rests on a substring test of the whole path. "a.xlsx" takes the
                    // native path, while "a.xls" or any name without ".xlsx" takes the HTML path.
                    // The file keeps the chosen name either way.
                    if (sfd.FileName.Contains(".xlsx"))
                    {
                        using (Stream stream = sfd.OpenFile())
                        {
                            radGridView.ExportToXlsx(stream);
                        }
                    }
                    else
                    {
                        // Removing the handler before adding it keeps exactly one subscription on
                        // the grid, so repeated exports do not style each element more than once.
                        radGridView.ElementExporting -= radGridView_ElementExporting;
                        radGridView.ElementExporting += radGridView_ElementExporting;

                        using (Stream stream = sfd.OpenFile())
                        {
                            // The .xls output is HTML text encoded as UTF-16, with column headers,
                            // column footers and group footers included.
                            GridViewExportOptions option = new GridViewExportOptions();
                            option.Format = ExportFormat.Html;
                            option.ShowColumnFooters = true;
                            option.ShowColumnHeaders = true;
                            option.ShowGroupFooters = true;
                            option.Encoding = Encoding.Unicode;

                            radGridView.Export(stream, option);
                        }
                    }

                    // Reached only when the chosen export returns without throwing; a cancelled
                    // dialog shows nothing.
                    TORTAVIOMessageBox.Alert("导出完成！");
                }
            }
            catch (Exception ee)
            {
                // Any failure, including opening the stream, goes to LoggerHelper instead of
                // propagating to the caller.
                LoggerHelper.ShowLocalError(ee, "导出excel出错");
            }
        }

        /// <summary>
        /// 引用GridViewHtmlVisualExportParameters控件设置Excel列样式
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void radGridView_ElementExporting(object sender, GridViewElementExportingEventArgs e)
        {
            // Only HTML exports carry these parameters; for any other format the handler leaves
            // the element untouched.
            var visualParameters = e.VisualParameters as GridViewHtmlVisualExportParameters;
            if (visualParameters == null)
            {
                return;
            }
            // Header, column footer and group footer rows share one look: header background with
            // black bold text at size 20.
            if (e.Element == ExportElement.HeaderRow || e.Element == ExportElement.FooterRow || e.Element == ExportElement.GroupFooterRow)
            {
                visualParameters.Background = headerBackground;
                visualParameters.Foreground = headerForeground;
                visualParameters.FontSize = 20;
                visualParameters.FontWeight = FontWeights.Bold;
            }
            else if (e.Element == ExportElement.Row)
            {
                // Ordinary data rows get a white background, black text and the default row height
                // of 30.
                visualParameters.Background = rowBackground;
                visualParameters.Foreground = rowForeground;
                visualParameters.Height = DefaultRowHeight;
            }
            else if (e.Element == ExportElement.Cell && e.Value != null && e.Value.Equals("Chocolade"))
            {
                visualParameters.FontFamily = new FontFamily("Verdana");
                visualParameters.Background = Colors.LightGray;
                visualParameters.Foreground = Colors.Blue;
            }
            else if (e.Element == ExportElement.GroupHeaderRow)
            {
                // Group header rows get Verdana on light gray at the default row height.
                visualParameters.FontFamily = new FontFamily("Verdana");
                visualParameters.Background = Colors.LightGray;
                visualParameters.Height = DefaultRowHeight;
            }
            else if (e.Element == ExportElement.GroupHeaderCell && e.Value != null && e.Value.Equals("Chocolade"))
            {
                e.Value = "MyNewValue";
            }
        }

        /// <summary>
        /// 设置单元格样式
        /// </summary>
        /// <param name="cellSelection1"></param>
        private static void SetCellStyle(CellSelection cellSelection1)
        {
            // Gives the selection a thin black outline, general horizontal alignment and vertical
            // centering. It is used on each cell and again on the whole data range.
            cellSelection1.SetBorders(CellBorders.CreateOutline(new CellBorder(CellBorderStyle.Thin, new ThemableColor(Colors.Black))));
            cellSelection1.SetHorizontalAlignment(RadHorizontalAlignment.General);
            cellSelection1.SetVerticalAlignment(RadVerticalAlignment.Center);
        }

        /// <summary>
        /// 添加标题行
        /// </summary>
        /// <param name="worksheet"></param>
        /// <param name="columns"></param>
        private static void AddHeaderRow(Worksheet worksheet, IList<GridViewBoundColumnBase> columns)
        {
            // Headers always go in row 0 from column 0, in list order, which CreateWorkbook sorts
            // by DisplayIndex.
            int startColumnIndex = 0;
            for (int i = 0; i < columns.Count; i++)
            {
                worksheet.Cells[0, startColumnIndex + i].SetValue(columns[i].Header.ToString());
            }
            // A second pass wraps and styles the same header cells once all the header text is in
            // place.
            for (int i = 0; i < columns.Count; i++)
            {
                var cellSelection = worksheet.Cells[0, i];
                cellSelection.SetIsWrapped(true);
                SetCellStyle(cellSelection);
            }
        }

        /// <summary>
        /// 添加数据行
        /// </summary>
        /// <param name="worksheet"></param>
        /// <param name="startRowIndex"></param>
        /// <param name="startColumnIndex"></param>
        /// <param name="items"></param>
        /// <param name="columns"></param>
        private static void AddDataRows(Worksheet worksheet, int startRowIndex, int startColumnIndex, IList items, IList<GridViewBoundColumnBase> columns)
        {
            // Item i and column j land in cell (startRowIndex + i, startColumnIndex + j); with a
            // start of (1, 0), the third item's second column goes to row 3, column 1.
            for (int i = 0; i < items.Count; i++)
            {
                for (int j = 0; j < columns.Count; j++)
                {
                    object value = columns[j].GetValueForItem(items[i]);
                    int currentRowIndex = startRowIndex + i;
                    int currentColumnIndex = startColumnIndex + j;
                    CellSelection cellSelection = worksheet.Cells[currentRowIndex, currentColumnIndex];
                    string strVal = value as string;
                    // Null or empty values are written as three spaces of text rather than left
                    // blank.
                    if (value == null || value.ToString() == "")
                    {
                        cellSelection.SetValueAsText(strVal = "   ");
                    }
                    else
                    {
                        // Non-empty values are split on the separator literal, empty pieces are
                        // dropped, and only the last piece is written. "A@vtahrst@B" becomes "B",
                        // and a value made only of separators yields no pieces, so an empty string
                        // is written. Every value is stored as text, so numbers and dates do not
                        // become typed cells.
                        var vals = value.ToString().Split(new string[] { "@vtahrst@" }, StringSplitOptions.RemoveEmptyEntries);
                        cellSelection.SetValueAsText(vals.LastOrDefault() ?? "");
                    }

                    cellSelection.SetIsWrapped(true);
                    SetCellStyle(cellSelection);
                }

            }
            // Sets custom heights on rows 1 to items.Count, which lines up with the data only when
            // startRowIndex is 1, as CreateWorkbook passes.
            for (int i = 0; i < items.Count; i++)
            {
                worksheet.Rows[i + 1].SetHeight(new RowHeight(DefaultRowHeight, true));
            }
            IFill patternFill = new PatternFill(PatternType.None, Colors.Transparent, Colors.Transparent);
            // Covers every written data cell plus any columns left of startColumnIndex. For 5
            // items and 3 columns from (1, 0), that is rows 1 to 5 and columns 0 to 2. The fill
            // clears any background, and the style is applied again to the whole block.
            var cells = worksheet.Cells[startRowIndex, 0, startRowIndex + items.Count - 1, startColumnIndex + columns.Count - 1];
            cells.SetFill(patternFill);
            SetCellStyle(cells);
        }

        /// <summary>
        /// 设置列宽
        /// </summary>
        /// <param name="worksheet"></param>
        /// <param name="columns"></param>
        private static void SetWidthOfColumns(Worksheet worksheet, IList<GridViewBoundColumnBase> columns)
        {
            // Every exported column gets the same custom width of 94.25, by position from column
            // 0.
            for (int i = 0; i < columns.Count; i++)
            {
                worksheet.Columns[i].SetWidth(new ColumnWidth(DefaultColumnWidth, true));
            }
        }

        /// <summary>
        /// 创建sheet表
        /// </summary>
        /// <param name="grid"></param>
        /// <returns></returns>
        public static Workbook CreateWorkbook(Telerik.Windows.Controls.RadGridView grid)
        {
            // Undo history is turned off, so none of the many cell edits below are recorded.
            Workbook workbook = new Workbook(){History = {IsEnabled = false}};
            Worksheet worksheet = workbook.Worksheets.Add();
            worksheet.DefaultRowHeight = new RowHeight(DefaultRowHeight, false);
            // Only visible bound columns are exported, in the order given by DisplayIndex; other
            // column types are skipped.
            var columns = grid.Columns.OfType<GridViewBoundColumnBase>().OrderBy(c => c.DisplayIndex).Where(c => c.IsVisible).ToList();
            // When headers are hidden, row 0 stays empty because the data still starts at row 1.
            if (grid.ShowColumnHeaders)
            {
                worksheet.Rows[0].SetHeight(new RowHeight(50, true));
                AddHeaderRow(worksheet, columns);
            }
            // The guard is needed because AddDataRows builds a range ending at row startRowIndex +
            // Count - 1, which for zero items would end above where it starts.
            if (grid.Items.Count > 0)
            {
                AddDataRows(worksheet, 1, 0, grid.Items, columns);
            }
            SetWidthOfColumns(worksheet, columns);

            // The workbook is returned unsaved; writing it to a file is up to the caller.
            return workbook;
        }
        #endregion

        #region 导出CSV


        public static void ExportCsv<T>(RadGridView radGridView)
        {
            try
            {
              
                var sfd = new SaveFileDialog { Filter = "csv|*.csv" };
                if (sfd.ShowDialog() == DialogResult.OK)
                {

                    string content = string.Empty;
                    // Selected rows are exported if there are any; otherwise every item in the
                    // grid's Items collection is exported.
                    if (radGridView.SelectedItems == null || radGridView.SelectedItems.Count == 0)
                    {
                        content = EntityToCsv<T>(radGridView.Items, radGridView.Columns);
                    }
                    else
                    {
                        content = EntityToCs<T>(radGridView.SelectedItems, radGridView.Columns);
                    }
                    // File.Create overwrites an existing file, and Encoding.UTF8 writes a byte
                    // order mark before the text.
                    using (var stream=System.IO.File.Create(sfd.FileName))
                    {
                        using (var sw = new StreamWriter(stream, Encoding.UTF8))
                        {
                            sw.Write(content);
                            sw.Close();
                        }
                    }
                    TORTAVIOMessageBox.Alert("导出完成！");
                }
            }
            catch (Exception ee)
            {
                // Failures land here, such as items that are not of type T or a column whose
                // UniqueName matches no property of T.
                LoggerHelper.ShowLocalError(ee,"导出失败！");
            }
        }
        /// <summary>
        /// Builds CSV by reflection: each visible column with a UniqueName must name a public
        /// property of T, or First throws. Each header in the header line is followed by a comma,
        /// so that line ends with one more separator than the data lines.
        /// </summary>
        public static string EntityToCsv<T>(DataItemCollection data, GridViewColumnCollection heads)
        {
            // Cast throws if any item is not a T.
            var models = data.Cast<T>().ToList();
            var sb = new StringBuilder();
            var columns = new List<string>();
            var properties = typeof(T).GetProperties();
            var columnProperties = new List<PropertyInfo>();
            foreach (var item in heads)
            {
                if (item.IsVisible && item.UniqueName != null)
                {
                    var temp = item.Header.ToString();
                    columns.Add(temp);
                    sb.Append(temp);
                    var property = properties.First(p => p.Name == item.UniqueName);
                    columnProperties.Add(property);
                    sb.Append(",");
                }
            }

            sb.AppendLine();
            foreach (var model in models)
            {
                for (var i = 0; i < columnProperties.Count; i++)
                {
                    var property = columnProperties[i];
                    if (i != 0)
                    {
                        sb.Append(",");
                    }
                    var text = property.GetValue(model)?.ToString() ?? "";
                    // The texts "true" and "false", in any letter case, become two fixed labels,
                    // so every bool column shows the same pair of words.
                    if (text.ToUpper() == "TRUE")
                    {
                        text = "出账";
                    }
                    else if (text.ToUpper() == "FALSE")
                    {
                        text = "入账";
                    }
                    var timevalue = DateTime.Now;
                    // Text that parses as a date under the current culture is replaced by the
                    // converter's output; the parsed value itself is not used.
                    if (DateTime.TryParse(text, out timevalue))
                    {
                        text = dateTimeNullToStringEmptyConvert.Convert(text, null, null, null)?.ToString();
                    }
                    // Purely numeric text longer than 11 characters gets a leading apostrophe:
                    // "123456789012" (12 characters) is written as "'123456789012", while
                    // "12345678901" (11 characters) stays as it is.
                    if (System.Text.RegularExpressions.Regex.IsMatch(text, "^-?\\d+(\\.\\d+)?$") && text.Length > 11)
                    {
                        sb.Append("'" + text);
                    }
                    else
                    {
                        sb.Append(text == null ? "" : text);
                    }
                    
                }
                sb.AppendLine();
            }

            return sb.ToString();
        }
        /// <summary>
        /// Applies the same header and value rules as EntityToCsv to the selected items, so any
        /// formatting change has to be made in both methods to keep the two exports alike.
        /// </summary>
        public static string EntityToCs<T>(ObservableCollection<object> data, GridViewColumnCollection heads)
        {


            var models = data.Cast<T>().ToList();
            var sb = new StringBuilder();
            var columns = new List<string>();
            var properties = typeof(T).GetProperties();
            var columnProperties = new List<PropertyInfo>();
            foreach (var item in heads)
            {
                if (item.IsVisible && item.UniqueName != null)
                {
                    var temp = item.Header.ToString();
                    columns.Add(temp);
                    sb.Append(temp);
                    var property = properties.First(p => p.Name == item.UniqueName);
                    columnProperties.Add(property);
                    sb.Append(",");
                }
            }

            sb.AppendLine();
            foreach (var model in data)
            {
                for (var i = 0; i < columnProperties.Count; i++)
                {
                    var property = columnProperties[i];
                    if (i != 0)
                    {
                        sb.Append(",");
                    }
                    var text = property.GetValue(model)?.ToString() ?? "";
                    if (text.ToUpper() == "TRUE")
                    {
                        text = "出账";
                    }
                    else if(text.ToUpper() == "FALSE")
                    {
                        text = "入账";
                    }
                    var timevalue = DateTime.Now;
                    if (DateTime.TryParse(text, out timevalue))
                    {
                        text = dateTimeNullToStringEmptyConvert.Convert(text, null, null, null)?.ToString();
                    }

                    if (System.Text.RegularExpressions.Regex.IsMatch(text, "^-?\\d+(\\.\\d+)?$") && text.Length > 11)
                    {
                        sb.Append("'" + text);
                    }
                    else
                    {
                        sb.Append(text == null? "" : text);
                    }
                    
                }
                sb.AppendLine();
            }
            return sb.ToString();
        }
        #endregion
    }
}
