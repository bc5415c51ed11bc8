// Stands in for the grid export option and event types of Telerik UI for WPF (Telerik.Windows.Controls): plain data holders.
using System;
using System.Text;
using System.Windows;
using System.Windows.Media;

namespace Telerik.Windows.Controls
{
    public enum ExportFormat
    {
        Html,
        Csv,
        Text,
        ExcelML,
    }

    public enum ExportElement
    {
        Table,
        HeaderRow,
        HeaderCell,
        Row,
        Cell,
        FooterRow,
        FooterCell,
        GroupHeaderRow,
        GroupHeaderCell,
        GroupFooterRow,
        GroupFooterCell,
    }

    public class GridViewExportOptions
    {
        public ExportFormat Format { get; set; }

        public bool ShowColumnHeaders { get; set; }

        public bool ShowColumnFooters { get; set; }

        public bool ShowGroupFooters { get; set; }

        public Encoding Encoding { get; set; }
    }

    public class GridViewHtmlVisualExportParameters
    {
        public Color? Background { get; set; }

        public Color? Foreground { get; set; }

        public double? FontSize { get; set; }

        public FontWeight? FontWeight { get; set; }

        public FontFamily FontFamily { get; set; }

        public double? Height { get; set; }
    }

    public class GridViewElementExportingEventArgs : EventArgs
    {
        public ExportElement Element { get; set; }

        public object Value { get; set; }

        public object VisualParameters { get; set; }
    }
}
