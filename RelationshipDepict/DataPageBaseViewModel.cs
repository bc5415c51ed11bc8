/*
 * Serves as a base view model for pages that show data in a Telerik RadGridView, carrying paging
 * state and the commands a grid view binds to. The constructor wires the export, filtered and copy
 * commands to handlers: the export and filter handlers are empty virtual methods that derived
 * classes override, and the copy handler works on the clipboard. PageChangedCommand has no handler
 * here; only a derived class or code in the same assembly can assign it, and the page-size setter
 * runs it. ExportGridData is a helper a subclass can call to save a grid's contents to a file the
 * user picks.
 */
using Miverio.IA.Client.Windows;
using RelationshipDepict;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
namespace RelationshipDepict
{
    public class DataPageBaseViewModel : TViewModelBase
    {
        public DataPageBaseViewModel()
        {
            this.ExportGridViewDataCommand = new DelegateCommand(new Action<object>(this.ExportGridViewDataExecute));
            this.FilteredCommand = new DelegateCommand(new Action<object>(this.FilteredCommandExecuted));
            this.CopyingCommand = new DelegateCommand(new Action<object>(this.CopyingCommandExecuted));
        }
        /// <summary>
        /// Page size starts at int.MaxValue, so until a size is set every row fits on one page. The
        /// page index starts at 1.
        /// </summary>
        private int currentPageSize = 2147483647;
        private int currentPageIndex = 1;
        private int currentTotalCount;
        public virtual int CurrentPageSize
        {
            get
            {
                return this.currentPageSize;
            }
            set
            {
                // The page-changed command runs after the new size is stored but before the
                // notification is raised, so a handler reading CurrentPageSize already sees the
                // new value; with no command assigned only the notification fires.
                this.currentPageSize = value;
                if (this.PageChangedCommand != null)
                {
                    this.PageChangedCommand.Execute(null);
                }
                this.OnPropertyChanged("CurrentPageSize");
            }
        }
        public int CurrentPageIndex
        {
            get
            {
                return this.currentPageIndex;
            }
            set
            {
                // Unlike CurrentPageSize, changing the index does not run PageChangedCommand; only
                // the notification is raised.
                this.currentPageIndex = value;
                this.OnPropertyChanged("CurrentPageIndex");
            }
        }
        public int CurrentTotalCount
        {
            get
            {
                return this.currentTotalCount;
            }
            set
            {
                this.currentTotalCount = value;
                this.OnPropertyChanged("CurrentTotalCount");
            }
        }
        /// <summary>
        /// Copies from the grid to the clipboard. With one selected cell it places the current
        /// cell's value as text; with several it works from what is already on the clipboard,
        /// returning untouched if that carries the OEMText format and otherwise replacing it with
        /// just its string form. Any exception, including one from clipboard access, is logged and
        /// swallowed.
        /// </summary>
        private void CopyingCommandExecuted(object obj)
        {
            try
            {
                RadGridView radGridView = obj as RadGridView;
                // Returns without touching the clipboard when the parameter is not a RadGridView
                // or there is no current cell value, even if several cells are selected.
                if (radGridView == null || radGridView.CurrentCell == null || radGridView.CurrentCell.Value == null)
                {
                    return;
                }
                if (radGridView.SelectedCells.Count > 1)
                {
                    IDataObject dataObject = Clipboard.GetDataObject();
                    string[] formats = dataObject.GetFormats();
                    if (formats.Any((string f) => f == "OEMText"))
                    {
                        return;
                    }
                    if (!formats.Any((string f) => f == "HTML Format"))
                    {
                        Clipboard.SetText(dataObject.GetData(DataFormats.StringFormat).ToString());
                    }
                    else
                    {
                        Clipboard.SetText(dataObject.GetData(DataFormats.StringFormat).ToString());
                    }
                }
                else
                {
                    Clipboard.SetText(radGridView.CurrentCell.Value.ToString());
                }
            }
            catch (Exception exceptionInfo)
            {
                ExceptionHelper.CatchAndLog(exceptionInfo, null);
            }
        }
        public DelegateCommand PageChangedCommand
        {
            get;
            internal set;
        }
        public DelegateCommand ExportGridViewDataCommand
        {
            get;
            internal set;
        }
        /// <summary>
        /// Empty here; FilteredCommand invokes it, so a derived class supplies the behavior by
        /// overriding it.
        /// </summary>
        public virtual void FilteredCommandExecuted(object obj)
        {
        }
        public virtual void ExportGridViewDataExecute(object obj)
        {
        }
        public DelegateCommand FilteredCommand
        {
            get;
            internal set;
        }
        public DelegateCommand CopyingCommand
        {
            get;
            internal set;
        }
        /// <summary>
        /// Asks for a target file with a save dialog that defaults to the xls extension, then
        /// writes the grid into it as HTML with column headers and UTF-8 encoding. A cancelled
        /// dialog does nothing, and the info notification appears only after the stream has been
        /// closed.
        /// </summary>
        public void ExportGridData(RadGridView grid)
        {
            string text = "xls";
            ExportFormat exportFormat = ExportFormat.Html;
            System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            saveFileDialog.DefaultExt = text;
            // With text "xls" the filter becomes "Excel files (*.xls)|*.xls|All files (*.*)|*.*";
            // FilterIndex 1 preselects the first pair.
            saveFileDialog.Filter = string.Format("{1} files (*.{0})|*.{0}|All files (*.*)|*.*", text, "Excel");
            saveFileDialog.FilterIndex = 1;
            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                using (System.IO.Stream stream = saveFileDialog.OpenFile())
                {
                    GridViewExportOptions gridViewExportOptions = new GridViewExportOptions();
                    gridViewExportOptions.Format = exportFormat;
                    gridViewExportOptions.ShowColumnHeaders = true;
                    gridViewExportOptions.Encoding = System.Text.Encoding.UTF8;
                    grid.Export(stream, gridViewExportOptions);
                }
                ToolDialog.ShowInfo("导出完成！", null, Miverio.IA.Client.Controls.DialogInfoTypes.Notify, null, null, null, false);
            }
        }
    }
}
