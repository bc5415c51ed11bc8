/*
 * Collects a description for a connection line, either as free text in ConntionDes or as a column
 * picked from ColumnList, depending on LinkRemarkType. The view's event handlers copy a focused
 * radio button's content into ConntionDesType, and a combo box's selected value into
 * SelectedColumn, on the view model that serves as DataContext. Confirm checks only the field that
 * belongs to the current LinkRemarkType. If that field is empty it shows an error box and keeps
 * the dialog open; otherwise it calls ConfirmComplated with true and an empty string and then
 * closes.
 */
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace RelationshipDepict.CustomImport.View.Dialogs
{
    /// <summary>
    /// SetConnectionDescriptionDialog.xaml 的交互逻辑
    /// </summary>
    public partial class SetConnectionDescriptionDialog : UserControl
    {
        public SetConnectionDescriptionDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The type changes when a radio button gains focus, and the button's Content text becomes
        /// ConntionDesType; the DataContext must be this dialog's view model.
        /// </summary>
        private void RadioButton_GotFocus(object sender, RoutedEventArgs e)
        {
            var mode = this.DataContext as SetConnectionDescriptionDialogViewModel;
            var btn = sender as RadioButton;
            mode.ConntionDesType = btn.Content.ToString();
        }

        /// <summary>
        /// SelectedValue must be non-null when the event fires, since it is turned into text with
        /// ToString.
        /// </summary>
        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var mode = this.DataContext as SetConnectionDescriptionDialogViewModel;
            var cbx = sender as ComboBox;
            mode.SelectedColumn = cbx.SelectedValue.ToString();
        }
    }
    [RegisterViewModelUrl(typeof(SetConnectionDescriptionDialog), "SetConnectionDescriptionDialogViewModel")]
    public class SetConnectionDescriptionDialogViewModel : RsWindowBase
    {
        public SetConnectionDescriptionDialogViewModel()
        {
            Width = 480;
            Height = 400;
            Name = "连线描述";
            CanMaxBox = false;
            ResizeMode = ResizeMode.NoResize;
            CancelCommand = new DelegateCommand(CancelExecute);
            ConfirmCommand = new DelegateCommand(ConfirmExecute);
        }
       
        private ObservableCollection<string> _columnList = new ObservableCollection<string>();
        public ObservableCollection<string> ColumnList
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
        /// The private auto-properties act as backing stores, and the public wrappers raise change
        /// notification through the expression-based OnPropertyChanged.
        /// </summary>
        private string _ConntionDesType
        {
            get; set;
        }
        public string ConntionDesType
        {
            get
            {
                return this._ConntionDesType;
            }
            set
            {
                this._ConntionDesType = value;
                this.OnPropertyChanged(() => this.ConntionDesType);
            }
        }

        private string _ConntionDes
        {
            get; set;
        }
        public string ConntionDes
        {
            get
            {
                return this._ConntionDes;
            }
            set
            {
                this._ConntionDes = value;
                this.OnPropertyChanged(() => this.ConntionDes);
            }
        }

        private string _SelectedColumn
        {
            get; set;
        }
        public string SelectedColumn
        {
            get
            {
                return this._SelectedColumn;
            }
            set
            {
                this._SelectedColumn = value;
                this.OnPropertyChanged(() => this.SelectedColumn);
            }
        }

        private LinkRemarkType _linkRemarkType;
        public LinkRemarkType LinkRemarkType
        {
            get
            {
                return _linkRemarkType;
            }
            set
            {
                _linkRemarkType = value;
                OnPropertyChanged("LinkRemarkType");
            }
        }
        



        public DelegateCommand CancelCommand { get; set; }
        public DelegateCommand ConfirmCommand { get; set; }

        public Action<bool, string> ConfirmComplated;
        public Action<int> CancleComplated;

        public override void InitParm(Dictionary<string, object> param = null)
        {
            base.InitParm(param);
        }
        /// <summary>
        /// Closes the window without calling either callback.
        /// </summary>
        private void CancelExecute(object obj)
        {
            Windowbase.Close();
        }
        private void ConfirmExecute(object obj)
        {
            // MultiColumn needs a non-empty SelectedColumn, and Text needs ConntionDes to contain
            // at least one non-whitespace character, so "  " is rejected. Any other LinkRemarkType
            // is confirmed without checks.
            if (LinkRemarkType == LinkRemarkType.MultiColumn)
            {
                if (string.IsNullOrEmpty(SelectedColumn))
                {
                    TORTAVIOMessageBox.Show("出错了", "请至少选择一个列！", null, EnLayoutDirectionTypes.LeftToRight);
                    return;
                }
            }
            else if (LinkRemarkType == LinkRemarkType.Text)
            {
                if (string.IsNullOrWhiteSpace(ConntionDes))
                {
                    TORTAVIOMessageBox.Show("出错了", "文字描述不能为空！", null, EnLayoutDirectionTypes.LeftToRight);
                    return;
                }
            }
            // The result travels in ConntionDes, SelectedColumn and ConntionDesType, since the
            // callback's string is empty.
            ConfirmComplated.Invoke(true, "");
            Windowbase.Close();
        }


    }
}
