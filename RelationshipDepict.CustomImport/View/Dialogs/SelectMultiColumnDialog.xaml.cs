/*
 * Shows a fixed-size dialog listing the columns in ColumnList, with a select-all switch that
 * copies its value onto every column. Confirm calls ConfirmComplated with true and an empty string
 * and then closes; the chosen columns are carried only by each ColumnItem's IsSelected, since the
 * callback argument is empty. Cancel closes without calling back.
 */
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Miverio.IA.Client.Controls;

namespace RelationshipDepict.CustomImport.View.Dialogs
{
    /// <summary>
    /// SelectMultiColumnDialog.xaml 的交互逻辑
    /// </summary>
    
    public partial class SelectMultiColumnDialog : UserControl
    {
        public SelectMultiColumnDialog()
        {
            InitializeComponent();
        }
    }

    [RegisterViewModelUrl(typeof(SelectMultiColumnDialog), "SelectMultiColumnDialogViewModel")]
    public class SelectMultiColumnDialogViewModel : RsWindowBase
    {
        public SelectMultiColumnDialogViewModel()
        {
            Width = 380;
            Height = 450;
            CanMaxBox = false;
            ResizeMode = ResizeMode.NoResize;
            Name = "选择多列映射";
            CancelCommand = new DelegateCommand(CancelExecute);
            ConfirmCommand = new DelegateCommand(ConfirmExecute);
        } 
       
        private ObservableCollection<ColumnItem> _columnList = new ObservableCollection<ColumnItem>();
        private bool _isSelectAll = false;
        public ObservableCollection<ColumnItem> ColumnList
        {
            get
            {
                return _columnList;
            }
            set
            {
                _columnList = value;
                OnPropertyChanged("ColumnList");
            }
        }

        /// <summary>
        /// Setting the switch overwrites IsSelected on every item present at that moment. Items
        /// added later keep their own value, and unticking a single item does not clear this flag.
        /// </summary>
        public bool IsSelectAll
        {
            get
            {
                return _isSelectAll;
            }
            set
            {
                _isSelectAll = value;
                OnPropertyChanged("IsSelectAll");
                foreach (var item in ColumnList)
                {
                    item.IsSelected = value;
                }
            }
        }
        public DelegateCommand CancelCommand { get; set; }
        public DelegateCommand ConfirmCommand { get; set; }

        public Action<bool, string> ConfirmComplated;
        public Action<int> CancleComplated;

        /// <summary>
        /// Reads no parameters of its own, so ColumnList stays empty until it is filled or
        /// replaced.
        /// </summary>
        public override void InitParm(System.Collections.Generic.Dictionary<string, object> param = null)
        {
            base.InitParm(param);
        }
        /// <summary>
        /// Closes the window without calling ConfirmComplated or CancleComplated.
        /// </summary>
        private void CancelExecute(object obj)
        {
            Windowbase.Close();
        }
        private void ConfirmExecute(object obj)
        {
            // The empty string is always passed here, so a caller must read the selection from
            // ColumnList.
            ConfirmComplated.Invoke(true, string.Empty);
            Windowbase.Close();
        }


    }
}
