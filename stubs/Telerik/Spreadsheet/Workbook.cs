// Stands in for the workbook model of Telerik.Windows.Documents.Spreadsheet (Telerik document processing): the cells, rows and columns are kept in an NPOI workbook.
using System;
using System.Collections.Generic;
using System.Windows.Media;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace Telerik.Windows.Documents.Spreadsheet.Model
{
    public class Workbook
    {
        public Workbook()
        {
            NpoiWorkbook = new XSSFWorkbook();
            Worksheets = new WorksheetCollection(this);
            History = new WorkbookHistory();
        }

        public IWorkbook NpoiWorkbook { get; }

        public WorksheetCollection Worksheets { get; }

        public WorkbookHistory History { get; }
    }

    public class WorkbookHistory
    {
        /// <summary>
        /// Nothing in this stub reads the flag, and no undo history is kept. Telerik's workbook
        /// records each change for undo while its history is enabled.
        /// </summary>
        public bool IsEnabled { get; set; } = true;
    }

    public class WorksheetCollection : List<Worksheet>
    {
        private readonly Workbook workbook;

        internal WorksheetCollection(Workbook workbook)
        {
            this.workbook = workbook;
        }

        public Worksheet Add()
        {
            var sheet = new Worksheet(workbook, workbook.NpoiWorkbook.CreateSheet("Sheet" + (Count + 1)));
            Add(sheet);
            return sheet;
        }
    }

    public class Worksheet
    {
        private RowHeight defaultRowHeight;

        internal Worksheet(Workbook workbook, ISheet sheet)
        {
            Workbook = workbook;
            Sheet = sheet;
            Cells = new Cells(this);
            Rows = new Rows(this);
            Columns = new Columns(this);
        }

        public Workbook Workbook { get; }

        internal ISheet Sheet { get; }

        public Cells Cells { get; }

        public Rows Rows { get; }

        public Columns Columns { get; }

        public RowHeight DefaultRowHeight
        {
            get { return defaultRowHeight; }
            set { defaultRowHeight = value; Sheet.DefaultRowHeightInPoints = (float)(value.Value * 0.75); }
        }

        internal ICell GetCell(int row, int column)
        {
            var r = Sheet.GetRow(row) ?? Sheet.CreateRow(row);
            return r.GetCell(column) ?? r.CreateCell(column);
        }
    }

    public class Cells
    {
        private readonly Worksheet worksheet;

        internal Cells(Worksheet worksheet)
        {
            this.worksheet = worksheet;
        }

        public CellSelection this[int rowIndex, int columnIndex]
        {
            get { return new CellSelection(worksheet, rowIndex, columnIndex, rowIndex, columnIndex); }
        }

        public CellSelection this[int fromRowIndex, int fromColumnIndex, int toRowIndex, int toColumnIndex]
        {
            get { return new CellSelection(worksheet, fromRowIndex, fromColumnIndex, toRowIndex, toColumnIndex); }
        }
    }

    public class Rows
    {
        private readonly Worksheet worksheet;

        internal Rows(Worksheet worksheet)
        {
            this.worksheet = worksheet;
        }

        public RowSelection this[int index]
        {
            get { return new RowSelection(worksheet, index); }
        }
    }

    public class Columns
    {
        private readonly Worksheet worksheet;

        internal Columns(Worksheet worksheet)
        {
            this.worksheet = worksheet;
        }

        public ColumnSelection this[int index]
        {
            get { return new ColumnSelection(worksheet, index); }
        }
    }

    public class RowSelection
    {
        private readonly Worksheet worksheet;
        private readonly int index;

        internal RowSelection(Worksheet worksheet, int index)
        {
            this.worksheet = worksheet;
            this.index = index;
        }

        /// <summary>Sets the row height (given in device-independent pixels).</summary>
        public void SetHeight(RowHeight height)
        {
            var row = worksheet.Sheet.GetRow(index) ?? worksheet.Sheet.CreateRow(index);
            row.HeightInPoints = (float)(height.Value * 0.75);
        }
    }

    public class ColumnSelection
    {
        private readonly Worksheet worksheet;
        private readonly int index;

        internal ColumnSelection(Worksheet worksheet, int index)
        {
            this.worksheet = worksheet;
            this.index = index;
        }

        /// <summary>Sets the column width (given in device-independent pixels, about 7 per character).</summary>
        public void SetWidth(ColumnWidth width)
        {
            worksheet.Sheet.SetColumnWidth(index, (int)Math.Min(255 * 256, width.Value / 7.0 * 256));
        }
    }

    public struct RowHeight
    {
        public RowHeight(double value, bool isCustom)
        {
            Value = value;
            IsCustom = isCustom;
        }

        public double Value { get; }

        public bool IsCustom { get; }
    }

    public struct ColumnWidth
    {
        public ColumnWidth(double value, bool isCustom)
        {
            Value = value;
            IsCustom = isCustom;
        }

        public double Value { get; }

        public bool IsCustom { get; }
    }

    /// <summary>A rectangle of cells; each setter changes every cell in it.</summary>
    public class CellSelection
    {
        private readonly Worksheet worksheet;
        private readonly int fromRow;
        private readonly int fromColumn;
        private readonly int toRow;
        private readonly int toColumn;

        internal CellSelection(Worksheet worksheet, int fromRow, int fromColumn, int toRow, int toColumn)
        {
            this.worksheet = worksheet;
            this.fromRow = fromRow;
            this.fromColumn = fromColumn;
            this.toRow = toRow;
            this.toColumn = toColumn;
        }

        private void ForEachCell(Action<ICell> action)
        {
            for (int r = fromRow; r <= toRow; r++)
            {
                for (int c = fromColumn; c <= toColumn; c++)
                {
                    action(worksheet.GetCell(r, c));
                }
            }
        }

        private void ChangeStyle(Action<ICellStyle> change)
        {
            var book = worksheet.Workbook.NpoiWorkbook;
            ForEachCell(cell =>
            {
                var style = book.CreateCellStyle();
                style.CloneStyleFrom(cell.CellStyle);
                change(style);
                cell.CellStyle = style;
            });
        }

        public void SetValue(string value)
        {
            ForEachCell(cell =>
            {
                // Only numbers are recognised, by double.TryParse in the current culture. Any
                // other text, such as a formula or a date, is stored as plain text. Telerik's
                // SetValue(string) reads the string as typed input and does not keep it as plain
                // text in these cases.
                if (double.TryParse(value, out double number))
                {
                    cell.SetCellValue(number);
                }
                else
                {
                    cell.SetCellValue(value);
                }
            });
        }

        public void SetValueAsText(string value)
        {
            ForEachCell(cell => cell.SetCellValue(value));
        }

        public void SetIsWrapped(bool isWrapped)
        {
            ChangeStyle(style => style.WrapText = isWrapped);
        }

        public void SetHorizontalAlignment(RadHorizontalAlignment alignment)
        {
            ChangeStyle(style => style.Alignment = (HorizontalAlignment)Enum.Parse(typeof(HorizontalAlignment), alignment.ToString()));
        }

        public void SetVerticalAlignment(RadVerticalAlignment alignment)
        {
            ChangeStyle(style => style.VerticalAlignment = (VerticalAlignment)Enum.Parse(typeof(VerticalAlignment), alignment.ToString()));
        }

        /// <summary>Draws the outline border around the selection.</summary>
        public void SetBorders(CellBorders borders)
        {
            // Only the outline's style is applied here. The border's colour is ignored, so every
            // border is drawn in NPOI's default colour, whereas Telerik draws it in the given
            // colour.
            var border = borders.Outline;
            var npoiStyle = border.Style == CellBorderStyle.Thin ? BorderStyle.Thin : border.Style == CellBorderStyle.Medium ? BorderStyle.Medium : border.Style == CellBorderStyle.Thick ? BorderStyle.Thick : BorderStyle.None;
            var book = worksheet.Workbook.NpoiWorkbook;
            for (int r = fromRow; r <= toRow; r++)
            {
                for (int c = fromColumn; c <= toColumn; c++)
                {
                    var cell = worksheet.GetCell(r, c);
                    var style = book.CreateCellStyle();
                    style.CloneStyleFrom(cell.CellStyle);
                    if (r == fromRow) style.BorderTop = npoiStyle;
                    if (r == toRow) style.BorderBottom = npoiStyle;
                    if (c == fromColumn) style.BorderLeft = npoiStyle;
                    if (c == toColumn) style.BorderRight = npoiStyle;
                    cell.CellStyle = style;
                }
            }
        }

        public void SetFill(IFill fill)
        {
            // Any fill that is not a PatternFill is ignored here, where Telerik applies it. For a
            // pattern fill, each type other than None becomes a solid fill in the pattern colour,
            // and the background colour is never used.
            var pattern = fill as PatternFill;
            if (pattern == null)
            {
                return;
            }
            ChangeStyle(style =>
            {
                if (pattern.PatternType == PatternType.None)
                {
                    style.FillPattern = FillPattern.NoFill;
                }
                else
                {
                    style.FillPattern = FillPattern.SolidForeground;
                    ((XSSFCellStyle)style).SetFillForegroundColor(new XSSFColor(new[] { pattern.PatternColor.R, pattern.PatternColor.G, pattern.PatternColor.B }));
                }
            });
        }
    }

    public enum RadHorizontalAlignment
    {
        General,
        Left,
        Center,
        Right,
        Fill,
        Justify,
    }

    public enum RadVerticalAlignment
    {
        Top,
        Center,
        Bottom,
        Justify,
    }

    public enum CellBorderStyle
    {
        None,
        Thin,
        Medium,
        Thick,
    }

    public class ThemableColor
    {
        public ThemableColor(Color color)
        {
            Color = color;
        }

        public Color Color { get; }
    }

    public class CellBorder
    {
        public CellBorder(CellBorderStyle style, ThemableColor color)
        {
            Style = style;
            Color = color;
        }

        public CellBorderStyle Style { get; }

        public ThemableColor Color { get; }
    }

    public class CellBorders
    {
        private CellBorders(CellBorder outline)
        {
            Outline = outline;
        }

        public CellBorder Outline { get; }

        public static CellBorders CreateOutline(CellBorder border)
        {
            return new CellBorders(border);
        }
    }

    public interface IFill
    {
    }

    public enum PatternType
    {
        None,
        Solid,
    }

    public class PatternFill : IFill
    {
        public PatternFill(PatternType patternType, Color patternColor, Color backgroundColor)
        {
            PatternType = patternType;
            PatternColor = patternColor;
            BackgroundColor = backgroundColor;
        }

        public PatternType PatternType { get; }

        public Color PatternColor { get; }

        public Color BackgroundColor { get; }
    }
}
