/*
 * Builds a .docx report with NPOI. PrintBills writes a title heading, then the first summary row
 * as a two-column name/value table, then a heading and table for each detail table, then a heading
 * and data table for each chart, and finally saves to the given path. AddHeading and AddTable do
 * the formatting. ChartTable turns each chart's data into a DataTable, and ToText turns cell
 * values into strings.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using NPOI.XWPF.UserModel;

namespace RelationshipDepict.Analysis.Utils
{
    /// <summary>
    /// 分析报告生成：把汇总数据、明细表和图的数据写成一个Word文档(.docx)。
    /// 图以其数据表的形式写在标题下（不绘制图形）。
    /// </summary>
    public class PrintHelps
    {
        /// <summary>
        /// 生成报告
        /// </summary>
        /// <param name="parent">汇总数据：首行各列写成"列名/值"两列表</param>
        /// <param name="children">明细表：每张表一节，表名为节标题</param>
        /// <param name="title">报告标题</param>
        /// <param name="filePath">保存路径，已存在时覆盖</param>
        /// <param name="charts">图数据，可为空</param>
        public void PrintBills(DataTable parent, DataSet children, string title, string filePath, List<CharDataModel> charts)
        {
            var doc = new XWPFDocument();
            AddHeading(doc, title, 18);

            if (parent != null && parent.Rows.Count > 0)
            {
                var row = parent.Rows[0];
                // There is one table row per summary column: a summary with 3 columns gives a 3×2
                // table, with the column name on the left and the first row's value on the right.
                // Rows after the first are not written.
                var table = doc.CreateTable(parent.Columns.Count, 2);
                for (int i = 0; i < parent.Columns.Count; i++)
                {
                    table.GetRow(i).GetCell(0).SetText(parent.Columns[i].ColumnName);
                    table.GetRow(i).GetCell(1).SetText(ToText(row[i]));
                }
            }

            if (children != null)
            {
                foreach (DataTable child in children.Tables)
                {
                    AddHeading(doc, child.TableName, 14);
                    AddTable(doc, child);
                }
            }

            if (charts != null)
            {
                // Null chart entries are skipped. A chart with a blank title uses its bookmark key
                // as the heading text.
                foreach (var chart in charts.Where(c => c != null))
                {
                    AddHeading(doc, string.IsNullOrWhiteSpace(chart.Title) ? chart.BookMarkKey : chart.Title, 14);
                    var data = ChartTable(chart);
                    // A chart whose data is neither a DataTable nor the nested dictionary gets
                    // only its heading.
                    if (data != null)
                    {
                        AddTable(doc, data);
                    }
                }
            }

            // FileMode.Create replaces an existing file. The stream is opened only after every
            // section is built, so an exception while building leaves any existing file untouched.
            using (var stream = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            {
                doc.Write(stream);
            }
        }

        private static void AddHeading(XWPFDocument doc, string text, int size)
        {
            var run = doc.CreateParagraph().CreateRun();
            run.IsBold = true;
            run.FontSize = size;
            run.SetText(text ?? string.Empty);
        }

        /// <summary>
        /// 表头为列名，其后每行一条数据
        /// </summary>
        private static void AddTable(XWPFDocument doc, DataTable data)
        {
            // A DataTable with no columns adds no table, although the caller has already written
            // its heading.
            if (data.Columns.Count == 0)
            {
                return;
            }
            // One extra row holds the header: 5 data rows and 3 columns give a 6×3 table, and data
            // row r lands in table row r+1.
            var table = doc.CreateTable(data.Rows.Count + 1, data.Columns.Count);
            for (int c = 0; c < data.Columns.Count; c++)
            {
                table.GetRow(0).GetCell(c).SetText(data.Columns[c].ColumnName);
            }
            for (int r = 0; r < data.Rows.Count; r++)
            {
                for (int c = 0; c < data.Columns.Count; c++)
                {
                    table.GetRow(r + 1).GetCell(c).SetText(ToText(data.Rows[r][c]));
                }
            }
        }

        /// <summary>
        /// 图数据转为表：DataTable原样；类别→系列→值的字典转为每类别一行、每系列一列
        /// </summary>
        private static DataTable ChartTable(CharDataModel chart)
        {
            if (chart.Data is DataTable table)
            {
                return table;
            }
            if (chart.Data is Dictionary<string, Dictionary<string, List<double>>> map)
            {
                var result = new DataTable();
                // The first column holds the category name of each row.
                result.Columns.Add(string.Empty);
                // Each series name that appears under any category becomes one column. A category
                // that lacks a series leaves that cell as DBNull, which ToText prints as empty.
                var series = map.Values.SelectMany(v => v.Keys).Distinct().ToList();
                foreach (var name in series)
                {
                    result.Columns.Add(name);
                }
                foreach (var category in map)
                {
                    var row = result.NewRow();
                    row[0] = category.Key;
                    foreach (var value in category.Value)
                    {
                        // The values of a series are joined with a comma and a space, so values 3
                        // and 4 give "3, 4".
                        row[value.Key] = string.Join(", ", value.Value);
                    }
                    result.Rows.Add(row);
                }
                return result;
            }
            return null;
        }

        private static string ToText(object value)
        {
            // Null and DBNull become empty cells. Other values go through Convert.ToString with
            // the current culture.
            return value == null || value == DBNull.Value ? string.Empty : Convert.ToString(value);
        }
    }
}
