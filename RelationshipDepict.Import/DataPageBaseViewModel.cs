/*
 * Base view model for paged grid pages: it wires export, filter and copy commands, keeps page
 * size, page index and total count as bound properties, and exports a grid to an Excel file the
 * user picks. Setting CurrentPageSize runs PageChangedCommand when a subclass has assigned one,
 * and setting CurrentTotalCount rewrites DescribeText. Filter and export-command handling are
 * empty virtual hooks for subclasses to override.
 */
using Miverio.IA.Client.Windows;
using RelationshipDepict;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace RelationshipDepict.Import
{
    public class DataPageBaseViewModel:TViewModelBase
    {
        public DataPageBaseViewModel()
        {
            ExportGridViewDataCommand = new DelegateCommand(ExportGridViewDataExecute);
            FilteredCommand = new DelegateCommand(FilteredCommandExecuted);
            CopyingCommand = new DelegateCommand(CopyingCommandExecuted);

        }

        /// <summary>
        /// Copies grid content to the clipboard. With several selected cells, it rewrites the
        /// clipboard's existing System.String data as plain text unless an OEMText format is
        /// already present. With one cell, it copies that cell's value. Exceptions are logged
        /// through ExceptionHelper rather than rethrown.
        /// </summary>
        private void CopyingCommandExecuted(object obj)
        {
            try
            {
                RadGridView grid = obj as RadGridView;
                // Returns early when there is no current cell or value, so nothing is copied even
                // when several cells are selected.
                if (grid == null || grid.CurrentCell == null || grid.CurrentCell.Value == null)
                {
                    return;
                }
                if (grid.SelectedCells.Count > 1) {
                    IDataObject data = Clipboard.GetDataObject();
                    var formats = data.GetFormats();
                    if (!formats.Any(f => f == "OEMText"))
                    {
                        if (!formats.Any(f => f == "HTML Format"))
                        {
                            Clipboard.SetText(data.GetData("System.String").ToString());
                        }
                        else
                        {
                            Clipboard.SetText(data.GetData("System.String").ToString());
                        }
                    }
                }
                else
                {
                    Clipboard.SetText(grid.CurrentCell.Value.ToString());
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.CatchAndLog(ex);
            }
        }

        public DelegateCommand PageChangedCommand { get; internal set; }
        int currentPageSize = SystemConfig.DefaultPageSize;
        /// <summary>
        /// The new size is stored before PageChangedCommand runs, so the command already sees it,
        /// and the change notification follows.
        /// </summary>
        public virtual int CurrentPageSize
        {
            get { return currentPageSize; }
            set
            {
                currentPageSize = value;
                if (PageChangedCommand != null)
                {
                    PageChangedCommand.Execute(null);
                }
                OnPropertyChanged("CurrentPageSize");
            }
        }
        public DelegateCommand ExportGridViewDataCommand { get; internal set; }
        int currentPageIndex;
        public int CurrentPageIndex
        {
            get { return currentPageIndex; }
            set
            {
                currentPageIndex = value;
                OnPropertyChanged("CurrentPageIndex");
            }
        }
        int currentTotalCount;
        public int CurrentTotalCount
        {
            get { return currentTotalCount; }
            set
            {
                currentTotalCount = value;
                // Every assignment of the total also refreshes DescribeText with that count; for
                // example, 120 gives a text containing 120.
                DescribeText = $"(共{CurrentTotalCount}条记录)";
                OnPropertyChanged("CurrentTotalCount");
            }
        }
        public DelegateCommand FilteredCommand { get; internal set; }
        public DelegateCommand CopyingCommand { get; internal set; }
        public virtual void FilteredCommandExecuted(object obj)
        {

        }
        public virtual void ExportGridViewDataExecute(object obj)
        {

        }
        /// <summary>
        /// Shows a save dialog defaulting to .xls. When confirmed, it writes the grid as ExcelML
        /// with column headers and UTF-8 encoding, then shows a completion message. Cancelling does
        /// nothing.
        /// </summary>
        public void ExportGridData(RadGridView grid)
        {
            string ext = "xls";
            ExportFormat format = ExportFormat.ExcelML;
            System.Windows.Forms.SaveFileDialog dialog = new System.Windows.Forms.SaveFileDialog();
            dialog.DefaultExt = ext;
            dialog.Filter = String.Format("{1} files (*.{0})|*.{0}|All files (*.*)|*.*", ext, "Excel");
            dialog.FilterIndex = 1;
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                using (Stream stream = dialog.OpenFile())
                {
                    GridViewExportOptions options = new GridViewExportOptions();
                    options.Format = format;
                    options.ShowColumnHeaders = true;
                    options.Encoding = System.Text.Encoding.UTF8;
                    grid.Export(stream, options);
                }
                ToolDialog.ShowInfo($"导出完成！");
            }
        }

        string _DescribeText;
        /// <summary>
        /// (共11599条记录)
        /// </summary>
        public string DescribeText
        {
            get { return _DescribeText; }
            set
            {
                _DescribeText = value;
                OnPropertyChanged("DescribeText");
            }
        }
    }
}
