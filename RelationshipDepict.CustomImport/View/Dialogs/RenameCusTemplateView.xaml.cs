/*
 * Runs a rename dialog for a custom template. InitParm takes the existing templates from the
 * "data" parameter. Confirm rejects a NewName that is already used or contains ';', then calls
 * ConfirmComplated with true and closes the window. Cancel closes the window without calling back.
 */
using System.Windows.Controls;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Telerik.Windows.Controls;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace RelationshipDepict.CustomImport.View.Dialogs
{
    /// <summary>
    /// RenameCusTemplateView.xaml 的交互逻辑
    /// </summary>
    public partial class RenameCusTemplateView : UserControl
    {
        public RenameCusTemplateView()
        {
            this.InitializeComponent();
        }
    }



    [RegisterViewModelUrl(typeof(RenameCusTemplateView), "RenameCusTemplateViewModel")]
    public class RenameCusTemplateViewModel : TViewModelBase
    {
        private string _oldName;
        private string _newName;
        /// <summary>
        /// The existing templates used for the duplicate-name check. This stays null if "data" is
        /// absent or is not an IList&lt;CusTemplateModel&gt;.
        /// </summary>
        private IList<CusTemplateModel> _majorKindList;
        public DelegateCommand CancelCommand { get; set; }
        public DelegateCommand ConfirmCommand { get; set; }

        public System.Action<bool> ConfirmComplated;

        public string OldName
        {
            get { return _oldName; }
            set
            {
                _oldName = value;
                OnPropertyChanged("OldName");
            }
        }
        public string NewName
        {
            get { return this._newName; }
            set
            {
                this._newName = value;
                OnPropertyChanged("NewName");
            }
        }



        public RenameCusTemplateViewModel()
        {
            this.Width = 350;
            this.Height = 200;
            this.CanMaxBox = false;
            this.ResizeMode = ResizeMode.NoResize;
            this.CancelCommand = new DelegateCommand(CancelExecute);
            this.ConfirmCommand = new DelegateCommand(ConfirmExecute);
        }

        public override void InitParm(Dictionary<string, object> param = null)
        {
            base.InitParm(param);

            // param is dereferenced directly here, so callers must pass a dictionary.
            if (param.ContainsKey("data"))
            {
                _majorKindList = param["data"] as IList<CusTemplateModel>;
            }
        }

        private void ConfirmExecute(object obj)
        {
            // The match is an exact, case-sensitive comparison of the template names, and it runs
            // before the character check.
            if (_majorKindList.FirstOrDefault(t => t.Name == this.NewName) != null)
            {
                ToolDialog.ShowInfo("模板名称已经存在，请重新输入！");
                return;
            }
            // A null name passes this check, because the null-conditional result falls back to
            // false.
            if (_newName?.Contains(";")??false)
            {
                ToolDialog.ShowInfo(_newName + "包含非法字符，请重新输入！");
                return;
            }
            // The caller is notified before the window closes.
            ConfirmComplated?.Invoke(true);
            this.Windowbase.Close();
        }

        protected virtual void CancelExecute(object obj)
        {
            this.Windowbase.Close();
        }
    }
}
