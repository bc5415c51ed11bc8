using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using System;
using System.Collections.Generic;
using System.IO;
using Telerik.Windows.Controls;

namespace RelationshipDepict.Import.View
{
    /// <summary>
    /// 提交模板：把无法识别的文件提交给云端制作模板（地址参数 localfilepath、datatype）
    /// </summary>
    [RegisterViewModelUrl(typeof(TemplateUploadView))]
    public class TemplateUploadViewModel : TViewModelBase
    {
        private string localFilePath;
        private string dataType;
        private string remark;

        public TemplateUploadViewModel()
        {
            Height = 260;
            Width = 460;
            ConfirmCommand = new DelegateCommand(ConfirmCommandExecute);
            CancelCommand = new DelegateCommand(o => Windowbase.Close());
        }

        /// <summary>开始上传，参数为文件路径</summary>
        public Action<string> StartUploadAct { get; set; }

        /// <summary>上传完成，参数为提示</summary>
        public Action<string> FinishAct { get; set; }

        /// <summary>上传失败，参数为文件路径和提示</summary>
        public Action<string, string> ShowFailAct { get; set; }

        public DelegateCommand ConfirmCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }

        public string LocalFilePath
        {
            get { return localFilePath; }
            set { localFilePath = value; OnPropertyChanged("LocalFilePath"); OnPropertyChanged("FileName"); }
        }

        public string FileName
        {
            get { return string.IsNullOrEmpty(localFilePath) ? string.Empty : Path.GetFileName(localFilePath); }
        }

        public string DataType
        {
            get { return dataType; }
            set { dataType = value; OnPropertyChanged("DataType"); }
        }

        public string Remark
        {
            get { return remark; }
            set { remark = value; OnPropertyChanged("Remark"); }
        }

        public override void InitParm(Dictionary<string, object> param = null)
        {
            base.InitParm(param);
            Name = "提交模板";
            if (param != null)
            {
                if (param.ContainsKey("localfilepath"))
                {
                    LocalFilePath = param["localfilepath"]?.ToString();
                }
                if (param.ContainsKey("datatype"))
                {
                    DataType = param["datatype"]?.ToString();
                }
            }
        }

        /// <summary>
        /// 云端没有收取模板文件的接口，提交总是以失败告知，文件恢复为可再次提交
        /// </summary>
        private void ConfirmCommandExecute(object obj)
        {
            StartUploadAct?.Invoke(LocalFilePath);
            ShowFailAct?.Invoke(LocalFilePath, "模板提交服务不可用，请稍后再试");
            Windowbase.Close();
        }
    }
}
