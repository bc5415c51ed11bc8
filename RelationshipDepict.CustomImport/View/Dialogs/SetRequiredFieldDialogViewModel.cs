/*
 * Backs the required-field dialog and checks its choice when confirmed. A fixed value must not be
 * blank. Otherwise a column must be chosen, and when empty cells are not ignored, a replacement
 * value must not be blank. A failed check shows a message and keeps the dialog open. On success
 * ConfirmComplated is called with true, and the caller then reads the chosen values from the
 * properties. Cancel closes the window without calling it.
 */
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Telerik.Windows.Controls;

namespace RelationshipDepict.CustomImport.View.Dialogs
{
    /// <summary>
    /// View model of the required-field dialog: the node's name comes either from a fixed value or
    /// from a column, and for a column, empty cells are skipped or replaced by FixedValueOnEmpty.
    /// </summary>
    [RegisterViewModelUrl(typeof(SetRequiredFieldDialog), "SetRequiredFieldDialogViewModel")]
    public class SetRequiredFieldDialogViewModel : RsWindowBase
    {
        public SetRequiredFieldDialogViewModel()
        {
            Width = 480;
            Height = 400;
            Name = "名称";
            CanMaxBox = false;
            CancelCommand = new DelegateCommand(CancelExecute);
            ConfirmCommand = new DelegateCommand(ConfirmExecute);
        }

        /// <summary>
        /// The columns offered for selection; neither the constructor nor InitParm fills it, so it
        /// stays empty unless set.
        /// </summary>
        private ObservableCollection<string> _columnList = new ObservableCollection<string>();
        public ObservableCollection<string> ColumnList
        {
            get { return _columnList; }
            set { _columnList = value; OnPropertyChanged("ColumnList"); }
        }

        private bool _isFixedValue;
        /// <summary>
        /// 是否固定值
        /// </summary>
        public bool IsFixedValue
        {
            get { return _isFixedValue; }
            set { _isFixedValue = value; OnPropertyChanged("IsFixedValue"); }
        }

        private string _fixedValue;
        public string FixedValue
        {
            get { return _fixedValue; }
            set { _fixedValue = value; OnPropertyChanged("FixedValue"); }
        }

        private string _selectedColumn;
        public string SelectedColumn
        {
            get { return _selectedColumn; }
            set { _selectedColumn = value; OnPropertyChanged("SelectedColumn"); }
        }

        /// <summary>
        /// Defaults to true, so FixedValueOnEmpty is not required until the user turns it off.
        /// </summary>
        private bool _ignoreEmpty = true;
        /// <summary>
        /// 是否忽略空值
        /// </summary>
        public bool IgnoreEmpty
        {
            get { return _ignoreEmpty; }
            set { _ignoreEmpty = value; OnPropertyChanged("IgnoreEmpty"); }
        }

        private string _fixedValueOnEmpty;
        /// <summary>
        /// 空值时使用的值
        /// </summary>
        public string FixedValueOnEmpty
        {
            get { return _fixedValueOnEmpty; }
            set { _fixedValueOnEmpty = value; OnPropertyChanged("FixedValueOnEmpty"); }
        }

        public DelegateCommand CancelCommand { get; set; }
        public DelegateCommand ConfirmCommand { get; set; }

        /// <summary>
        /// Invoked only by a successful confirm, always with true and an empty string.
        /// </summary>
        public Action<bool, string> ConfirmComplated;

        public override void InitParm(Dictionary<string, object> param = null)
        {
            // Adds nothing to the base, and no value is read from param.
            base.InitParm(param);
        }

        private void CancelExecute(object obj)
        {
            Windowbase.Close();
        }

        private void ConfirmExecute(object obj)
        {
            // In fixed-value mode the column, IgnoreEmpty and FixedValueOnEmpty are not checked at
            // all.
            if (IsFixedValue)
            {
                // IsNullOrWhiteSpace makes a value of only spaces count as empty.
                if (string.IsNullOrWhiteSpace(FixedValue))
                {
                    TORTAVIOMessageBox.Show("出错了", "固定值不能为空！", null, EnLayoutDirectionTypes.LeftToRight);
                    return;
                }
            }
            else
            {
                if (string.IsNullOrEmpty(SelectedColumn))
                {
                    TORTAVIOMessageBox.Show("出错了", "请选择一个列！", null, EnLayoutDirectionTypes.LeftToRight);
                    return;
                }
                // Only when empty cells are replaced must the replacement be non-blank. With
                // IgnoreEmpty true any FixedValueOnEmpty passes.
                if (!IgnoreEmpty && string.IsNullOrWhiteSpace(FixedValueOnEmpty))
                {
                    TORTAVIOMessageBox.Show("出错了", "空值替换内容不能为空！", null, EnLayoutDirectionTypes.LeftToRight);
                    return;
                }
            }
            // Called before Close, so the caller handles the result while the dialog's values are
            // still set.
            ConfirmComplated?.Invoke(true, "");
            Windowbase.Close();
        }
    }
}
