/*
 * Runs a dialog that names a new custom import template, stored as a .json file in a
 * CustomImportTemplate folder under the application base directory. Confirm rejects a blank name,
 * a name with characters outside the allowed set, and a name whose file already exists. It then
 * calls ConfirmComplated with true and closes the window. Cancel only closes the window.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Telerik.Windows.Controls;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace RelationshipDepict.CustomImport.View.Dialogs
{
    /// <summary>
    /// SaveCustomImportTemplateDialog.xaml 的交互逻辑
    /// </summary>
    public partial class SaveCustomImportTemplateDialog : UserControl
    {
        public SaveCustomImportTemplateDialog()
        {
            this.InitializeComponent();
        }
    }
    [RegisterViewModelUrl(typeof(SaveCustomImportTemplateDialog), "SaveCustomImportTemplateDialogViewModel")]
    public class SaveCustomImportTemplateDialogViewModel : TViewModelBase
    {
        private string _newName;
        public DelegateCommand CancelCommand { get; set; }
        public DelegateCommand ConfirmCommand { get; set; }

        public System.Action<bool> ConfirmComplated;
        /// <summary>
        /// The folder path is built from the application base directory each time a dialog instance
        /// is created.
        /// </summary>
        private readonly string _templateFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CustomImportTemplate");

        public SaveCustomImportTemplateDialogViewModel()
        {
            this.Width = 450;
            this.Height = 160;
            this.CanMaxBox = false;
            this.ResizeMode = ResizeMode.NoResize;
            this.CancelCommand = new DelegateCommand(CancelExecute);
            this.ConfirmCommand = new DelegateCommand(ConfirmExecute);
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


        public override void InitParm(Dictionary<string, object> param = null)
        {
            base.InitParm(param);
        }

        private void ConfirmExecute(object obj)
        {
            if (string.IsNullOrWhiteSpace(this._newName))
            {
                TORTAVIOMessageBox.Show("出错了", $"模板名称模板名称不能为空！");
                return;
            }
            // In .NET, \w also matches Unicode letters, so Chinese names pass, while a name such
            // as "a/b" or "x:y" fails. Running this before the file lookup keeps path separators
            // out of the combined path.
            if (!Regex.IsMatch(_newName, @"^[\w\-. ]+$"))
            {
                TORTAVIOMessageBox.Show("出错了", $"模板名称包含非法字符，请重新输入！");
                return;
            }
            // The check looks for NewName plus ".json" in the template folder.
            if (File.Exists(Path.Combine(_templateFolder, _newName + ".json")))
            {
                TORTAVIOMessageBox.Show("出错了", $"模板名称已经存在，请重新输入！");
                return;
            }
            ConfirmComplated?.Invoke(true);
            this.Windowbase.Close();
        }

        protected virtual void CancelExecute(object obj)
        {
            this.Windowbase.Close();
        }
    }
}
