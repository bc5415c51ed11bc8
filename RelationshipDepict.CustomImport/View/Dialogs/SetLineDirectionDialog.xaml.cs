/*
 * Configures the arrow direction of connection lines in one of two modes, chosen by DirectionType.
 * In fixed mode, the text in SelectedFixedDirection is turned into a CapDirection by
 * FixedDirection. In column mode, SelectedColumn names a data column, and NullValue, LeftValue,
 * RightValue and TwoWayValue list the cell values for each case. Confirm checks only column mode,
 * where a column must be chosen and Valid must accept the value lists. It then calls
 * ConfirmComplated with true and an empty string and closes, leaving the settings on the view
 * model.
 */
using RelationshipDepict.Diagram;
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using System;
using System.Linq;
using System.Windows;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using Telerik.Windows.Controls;

namespace RelationshipDepict.CustomImport.View.Dialogs
{
    /// <summary>
    /// SetLineDirectionDialog.xaml 的交互逻辑
    /// </summary>
    public partial class SetLineDirectionDialog : UserControl
    {
        public SetLineDirectionDialog()
        {
            InitializeComponent();
        }
    }
    /// <summary>
    /// The view model is registered under the URL "SetLineTypeDialogViewModel", so it is reached by
    /// that key rather than by this class's name.
    /// </summary>
    [RegisterViewModelUrl(typeof(SetLineDirectionDialog), "SetLineTypeDialogViewModel")]
    public class SetLineDirectionDialogViewModel : RsWindowBase
    {
        public SetLineDirectionDialogViewModel()
        {
            Width = 480;
            Height = 550;
            Name = "连线方向";
            CanMaxBox = false;
            ResizeMode = ResizeMode.NoResize;
            CancelCommand = new DelegateCommand(CancelExecute);
            ConfirmCommand = new DelegateCommand(ConfirmExecute);
        }

        /// <summary>
        /// Any DirectionType other than this initial "固定连线方向" counts as column mode.
        /// </summary>
        private string _directionType = "固定连线方向";
        /// <summary>
        /// Computed from _directionType on each read, so ConfirmExecute and Valid see the latest
        /// DirectionType.
        /// </summary>
        public bool IsFixedDirection
        {
            get
            {
                return _directionType == "固定连线方向";
            }
        }
        public string DirectionType
        {
            get
            {
                return _directionType;
            }
            set
            {
                _directionType = value;
                OnPropertyChanged("DirectionType");
            }
        }

        private string _selectedFixedDirection = "无";
        public string SelectedFixedDirection
        {
            get
            {
                return _selectedFixedDirection;
            }
            set
            {
                _selectedFixedDirection = value;
                OnPropertyChanged("SelectedFixedDirection");
            }
        }
        /// <summary>
        /// Any text other than the three handled values, including the default "无" or null, yields
        /// CapDirection.None.
        /// </summary>
        public CapDirection FixedDirection
        {
            get
            {
                if (_selectedFixedDirection == "左")
                    return CapDirection.TargetToSource;
                else if (_selectedFixedDirection == "右")
                    return CapDirection.SourceToTarget;
                else if (_selectedFixedDirection == "双")
                    return CapDirection.Both;
                else
                    return CapDirection.None;
            }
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

        private string _NullValue
        {
            get; set;
        }
        public string NullValue
        {
            get
            {
                return this._NullValue;
            }
            set
            {
                this._NullValue = value;
                this.OnPropertyChanged(() => this.NullValue);
            }
        }

        private string _RightValue
        {
            get; set;
        }
        public string RightValue
        {
            get
            {
                return this._RightValue;
            }
            set
            {
                this._RightValue = value;
                this.OnPropertyChanged(() => this.RightValue);
            }
        }

        private string _LeftValue
        {
            get; set;
        }
        public string LeftValue
        {
            get
            {
                return this._LeftValue;
            }
            set
            {
                this._LeftValue = value;
                this.OnPropertyChanged(() => this.LeftValue);
            }
        }

        private string _TwoWayValue
        {
            get; set;
        }
        public string TwoWayValue
        {
            get
            {
                return this._TwoWayValue;
            }
            set
            {
                this._TwoWayValue = value;
                this.OnPropertyChanged(() => this.TwoWayValue);
            }
        }


        public DelegateCommand CancelCommand { get; set; }
        public DelegateCommand ConfirmCommand { get; set; }

        public Action<bool, string> ConfirmComplated;
        public Action<int> CancleComplated;

        public override void InitParm(System.Collections.Generic.Dictionary<string, object> param = null)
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
            // A fixed direction is confirmed with no checks; only column mode needs a column and
            // value lists that Valid accepts.
            if (!IsFixedDirection)
            {
                if (string.IsNullOrEmpty(SelectedColumn))
                {
                    TORTAVIOMessageBox.Show("出错了", "请选择一个列作为方向参考！", null, EnLayoutDirectionTypes.LeftToRight);
                    return;
                }
                if (!Valid())
                {
                    TORTAVIOMessageBox.Show("出错了", "字段值不能重复或全空，请检查！", null, EnLayoutDirectionTypes.LeftToRight);
                    return;
                }
            }
            ConfirmComplated.Invoke(true, "");
            Windowbase.Close();
        }
        /// <summary>
        /// Joins the four value lists with commas and splits on both the ASCII and the full-width
        /// comma. It rejects the result when nothing was entered or when any entry repeats.
        /// </summary>
        private bool Valid()
        {
            bool ret = true;
            if (!IsFixedDirection)
            {
                List<string> flist = new List<string>();

                char[] separator = { ',', '，' };
                // Because fvalue starts null and null plus a string gives that string, a blank
                // NullValue makes the joined text begin with a comma; for example, LeftValue "a"
                // and RightValue "b" give ",a,b", which splits into "", "a" and "b".
                string fvalue = null;
                if (!string.IsNullOrWhiteSpace(NullValue))
                    fvalue += NullValue;
                if (!string.IsNullOrWhiteSpace(LeftValue))
                    fvalue += "," + LeftValue;
                if (!string.IsNullOrWhiteSpace(RightValue))
                    fvalue += "," + RightValue;
                if (!string.IsNullOrWhiteSpace(TwoWayValue))
                    fvalue += "," + TwoWayValue;
                // s1 is null only when all four values are blank, which returns false. Split keeps
                // spaces, so "a" and " a" count as different entries.
                var s1 = fvalue?.Split(separator);
                if (s1 != null && s1.Length > 0)
                    flist.AddRange(s1);
                else
                    return false;
                var length = flist.Count;
                var distinctLength = flist.Distinct().Count();
                // Example: NullValue "x", LeftValue "a，b" and RightValue "a" give "x,a，b,a", which
                // splits into x, a, b, a; that is four entries but only three distinct ones, so
                // the result is false.
                if (length != distinctLength)
                    ret = false;
            }
            return ret;
        }
    }
}
