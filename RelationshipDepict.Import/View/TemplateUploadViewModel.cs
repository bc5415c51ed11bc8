/*
 * Dialog model for submitting a file that the importer cannot read, so that a template can be made
 * from it. InitParm takes the file path and data type from the navigation parameters.
 * ConfirmCommand closes the window, then on a worker thread gets temporary storage credentials,
 * uploads the file and posts a submission record to the web API. Results are reported only through
 * StartUploadAct, FinishAct and ShowFailAct, so the caller must set these before the command runs.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Miverio.IA.WebApiClient;
using RelationshipDepict.Dto;
using RelationshipDepict.Dto.Enum;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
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
            // Cancelling closes the window and calls none of the callbacks.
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
            // FileName is derived from the path, so both change notifications are raised together.
            set { localFilePath = value; OnPropertyChanged("LocalFilePath"); OnPropertyChanged("FileName"); }
        }

        public string FileName
        {
            // Path.GetFileName returns the last path segment; for example, C:\data\a.xlsx gives
            // a.xlsx. A null or empty path gives an empty string.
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
                // A missing key leaves the current value in place. A key whose value is null sets
                // the property to null.
                if (param.ContainsKey("localfilepath"))
                {
                    LocalFilePath = param["localfilepath"]?.ToString();
                }
                if (param.ContainsKey("datatype"))
                {
                    // This text is later parsed as a TemplateTypes name or number, ignoring case.
                    // Any other value makes the submission fail.
                    DataType = param["datatype"]?.ToString();
                }
            }
        }

        /// <summary>
        /// 取得存储的临时授权，把文件传入存储，再把它提交给云端；失败时告知原因，文件恢复为可再次提交
        /// </summary>
        private void ConfirmCommandExecute(object obj)
        {
            // The window closes before any work starts, so the outcome reaches the user only
            // through FinishAct or ShowFailAct.
            StartUploadAct?.Invoke(LocalFilePath);
            Windowbase.Close();
            Task.Run(() =>
            {
                try
                {
                    // One Authorization header, built from the current user's token, is sent with
                    // both the credential request and the submission.
                    var headers = new Dictionary<string, string> { { "Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User?.AccessToken) } };
                    // If this call returns null, the next line throws, and the catch block reports
                    // that as a failed submission.
                    var sts = WebApiClient.Request<OssStsClientDto>(WebApiUrl.QueryOSSInfo, new Dictionary<string, object>(), headers);
                    var oss = new OSSManager(sts.AccessKeyId, sts.AccessKeySecret, sts.SecurityToken, sts.EndPoint, sts.BucketName, sts.DeadlineTime);
                    var file = new FileInfo(LocalFilePath);
                    // Each file goes under a new random folder below templates, so files with the
                    // same name do not overwrite each other. The two items of the result are sent
                    // as OSSEtag and OSSPath.
                    var uploaded = oss.StartUpload(file.FullName, oss.UpLoadDir(new List<string> { "templates", Guid.NewGuid().ToString("N") }) + file.Name);
                    // TemplateType is sent as the enum's number in text; for example, a DataType
                    // naming a member with value 5 sends "5". A name that cannot be parsed throws
                    // here, after the file has already been uploaded.
                    WebApiClient.Post<string>(WebApiUrl.SubmitMySampleData, null, new SubmitTemplateSampleDto
                    {
                        Version = SystemContext.Product.Version,
                        AccountId = SystemContext.User?.UserID,
                        FileName = file.Name,
                        FileSize = file.Length.ToString(),
                        FileExtention = file.Extension,
                        OSSEtag = uploaded.Item1,
                        OSSPath = uploaded.Item2,
                        TemplateType = ((int)(TemplateTypes)Enum.Parse(typeof(TemplateTypes), DataType, true)).ToString(),
                        ClientSampleId = Guid.NewGuid().ToString(),
                    }, headers);
                    FinishAct?.Invoke("模板已提交");
                }
                catch (Exception ex)
                {
                    ex.CatchAndLog("模板提交失败");
                    // The exception message from any step is appended to the prompt, and the path
                    // is passed back with it.
                    ShowFailAct?.Invoke(LocalFilePath, "模板提交失败：" + ex.Message);
                }
            });
        }
    }
}
