/*
 * Backs a fixed-size dialog that collects a column name, an optional header to map it to, and one
 * value to fill every row of the new column. The header choices are read from
 * ImportViewModel.TableHeaders each time the binding asks, so they reflect whatever that holds
 * then. Confirming packs the inputs into a TableHeaderMap, publishes it on the message bus under
 * the AddMapHeader token together with the value, then closes the window. Cancelling only closes
 * it, so no message is sent.
 */
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using System.Collections.Generic;
using Telerik.Windows.Controls;

namespace RelationshipDepict.Import.View
{
    /// <summary>
    /// 添加列映射：为预览中的文件添加一个常量列，可选映射的表头；确定后交给 FilePreviewViewModel（AddMapHeaderHandler）
    /// </summary>
    [RegisterViewModelUrl(typeof(AddMapCellView))]
    public class AddMapCellViewModel : TViewModelBase
    {
        private string columnName;
        private TableHeader selectedHeader;
        private string columnValue;

        public AddMapCellViewModel()
        {
            Height = 260;
            Width = 400;
            ConfirmCommand = new DelegateCommand(ConfirmCommandExecuted);
            // Closes without publishing, so the receiver of AddMapHeader never learns the dialog
            // was opened.
            CancelCommand = new DelegateCommand(o => Windowbase.Close());
        }

        /// <summary>
        /// 可映射的表头（当前导入类型的默认模板表头）
        /// </summary>
        public List<TableHeader> Headers => ImportViewModel.TableHeaders;

        /// <summary>
        /// 列名
        /// </summary>
        public string ColumnName
        {
            get { return columnName; }
            set { columnName = value; OnPropertyChanged("ColumnName"); }
        }

        /// <summary>
        /// 映射的表头
        /// </summary>
        public TableHeader SelectedHeader
        {
            get { return selectedHeader; }
            set { selectedHeader = value; OnPropertyChanged("SelectedHeader"); }
        }

        /// <summary>
        /// 列中每行的值
        /// </summary>
        public string ColumnValue
        {
            get { return columnValue; }
            set { columnValue = value; OnPropertyChanged("ColumnValue"); }
        }

        public DelegateCommand ConfirmCommand { get; private set; }

        public DelegateCommand CancelCommand { get; private set; }

        private void ConfirmCommandExecuted(object obj)
        {
            // Nothing is checked first: ColumnName, SelectedHeader and ColumnValue go in as they
            // are, and any of them may be null if the user left it empty.
            var headerMap = new TableHeaderMap { MapCellName = ColumnName, Header = SelectedHeader, MapRule = ColumnValue };
            // The value travels twice, as MapRule inside the map and as the second argument; only
            // the second turns null into an empty string, so a receiver reading MapRule must still
            // allow for null.
            MessageEventBus.Instance.Publish(MessageTokens.AddMapHeader, this, new MessageEventArgs { Argument = new object[] { headerMap, ColumnValue ?? string.Empty } });
            Windowbase.Close();
        }
    }
}
