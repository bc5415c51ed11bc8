/*
 * Drives a dialog that publishes a diagram to a community service. It loads industry types, access
 * levels and a default category from web APIs, validates the form, then runs a staged
 * export-and-upload pipeline. Confirm writes the passed-in image bytes to a JPG, asks another
 * component over the message bus to export a PDF and waits for its finish message, then exports
 * the diagram data to an archive, all inside the upload folder. StartUpload obtains temporary
 * storage credentials, uploads the three files and posts their paths and tags together with the
 * form fields. Each stage runs on a background task and hands on through ContinueWith, treating an
 * empty LoadingText as success and sending any non-empty text to ReSetUploadStatu.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Miverio.IA.Infrastructure.Core.Configuration;
using Miverio.IA.Infrastructure.Core.Exceptions;
using Miverio.IA.LogService.LogLocal;
using Miverio.IA.WebApiClient;
using Newtonsoft.Json;
using RelationshipDepict.Community.Model;
using RelationshipDepict.Community.Utils;
using RelationshipDepict.Dto;
using RelationshipDepict.Dto.Community;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace RelationshipDepict.Community.View
{
    [RegisterViewModelUrl(typeof(StartPublicView), "StartPublicViewModel")]
    public class StartPublicViewModel : RsWindowBase
    {
        #region 属性

        private string _CommunityFileName = "";

        /// <summary>
        /// The setters of name, description and both selected types re-run CanConfirmMethod so the
        /// confirm state tracks edits; of these, only the name actually enters the check.
        /// </summary>
        public string CommunityFileName
        {
            get { return _CommunityFileName; }
            set
            {
                _CommunityFileName = value;
                CanConfirmMethod();
                OnPropertyChanged(() => CommunityFileName);
            }
        }

        private string _CommunityFileDescribe = "";

        public string CommunityFileDescribe
        {
            get { return _CommunityFileDescribe; }
            set
            {
                _CommunityFileDescribe = value;
                CanConfirmMethod();
                OnPropertyChanged(() => CommunityFileDescribe);
            }
        }

        private CommunityFileTypeModel _FirstSelectType;

        public CommunityFileTypeModel FirstSelectType
        {
            get { return _FirstSelectType; }
            set
            {
                _FirstSelectType = value;
                CanConfirmMethod();
                OnPropertyChanged(() => FirstSelectType);
            }
        }

        private List<CommunityFileTypeModel> _FirstTypes;

        public List<CommunityFileTypeModel> FirstTypes
        {
            get { return _FirstTypes; }
            set
            {
                _FirstTypes = value;
                OnPropertyChanged(() => FirstTypes);
            }
        }

        private CommunityFileTypeModel _SecondSelectType;

        public CommunityFileTypeModel SecondSelectType
        {
            get { return _SecondSelectType; }
            set
            {
                _SecondSelectType = value;
                CanConfirmMethod();
                OnPropertyChanged(() => SecondSelectType);
            }
        }

        private List<CommunityFileTypeModel> _SecondTypes;

        public List<CommunityFileTypeModel> SecondTypes
        {
            get { return _SecondTypes; }
            set
            {
                _SecondTypes = value;
                OnPropertyChanged(() => SecondTypes);
            }
        }

        private List<CommunnityFileAuthorityModel> _FileAuthoritys;

        public List<CommunnityFileAuthorityModel> FileAuthoritys
        {
            get { return _FileAuthoritys; }
            set
            {
                _FileAuthoritys = value;
                OnPropertyChanged(() => FileAuthoritys);
            }
        }

        /// <summary>
        /// Set from the "diagramtype" parameter; Initialized also matches it against category names
        /// to choose the default share category.
        /// </summary>
        public string diagramType;

        /// <summary>
        /// Prefixed into every generated file id by Encrypt16, and used as the message sender that
        /// pairs the PDF export start and finish messages.
        /// </summary>
        public string diagramId;

        public string taskId;

        /// <summary>
        /// Starts as an empty array, so the image stage writes a zero-length JPG when no "data"
        /// parameter arrives; InitParm replaces it only with a non-null byte array.
        /// </summary>
        private byte[] imgByte = new byte[] { };

        /// <summary>
        /// Category id sent as ServerMapType in the publish request.
        /// </summary>
        private string _ShareCategory;

        public string ShareCategory
        {
            get { return _ShareCategory; }
            set
            {
                _ShareCategory = value;
                OnPropertyChanged(() => ShareCategory);
            }
        }

        private ImageSource _Thumbnail;

        public ImageSource Thumbnail
        {
            get { return _Thumbnail; }
            set
            {
                _Thumbnail = value;
                OnPropertyChanged(() => Thumbnail);
            }
        }

        private bool IsControlAlive = true;

        /// <summary>
        /// Every temporary file goes here; ConfirmCommandExecute creates the folder if missing, and
        /// a successful upload deletes the whole folder.
        /// </summary>
        private string foldPath = NameConstants.CommunityUploadPath;

        /// <summary>
        /// Local paths of the three exported files, filled stage by stage; StartUpload refuses to
        /// run while any of them is still empty.
        /// </summary>
        private string zipPath = "";

        private string imgPath = "";

        private string PDFPath = "";

        /// <summary>
        /// Storage paths and tags returned by each upload, copied into the publish request;
        /// ReSetUploadStatu clears them together with the local paths.
        /// </summary>
        private string oSSzipPath = "";

        private string eTagZip = "";

        private string oSSimgPath = "";

        private string eTagImg = "";

        private string oSSPDFPath = "";

        private string eTagPDF = "";


        /// <summary>
        /// Bound to the rules agreement; its setter does not re-run CanConfirmMethod, so
        /// RuleCheckCommand does that instead.
        /// </summary>
        public bool _CheckRule = false;

        public bool CheckRule
        {
            get { return _CheckRule; }
            set
            {
                _CheckRule = value;
                OnPropertyChanged(() => CheckRule);
            }
        }

        /// <summary>
        /// Only CanConfirmMethod sets this to true, and ConfirmCommandExecute clears it at once so
        /// the pipeline cannot be started twice.
        /// </summary>
        public bool _CanConfirm = false;

        public bool CanConfirm
        {
            get { return _CanConfirm; }
            set
            {
                _CanConfirm = value;
                OnPropertyChanged(() => CanConfirm);
            }
        }

        /// <summary>
        /// Status text that doubles as the pipeline's success signal: each stage clears it on
        /// success, while an error message or the cancel text left in it makes the next
        /// continuation reset instead of advancing.
        /// </summary>
        public string _LoadingText;

        public string LoadingText
        {
            get { return _LoadingText; }
            set
            {
                _LoadingText = value;
                OnPropertyChanged(() => LoadingText);
            }
        }

        public string _ButtonText;

        public string ButtonText
        {
            get { return _ButtonText; }
            set
            {
                _ButtonText = value;
                OnPropertyChanged(() => ButtonText);
            }
        }

        /// <summary>
        /// True from the start of the image stage until success or ReSetUploadStatu; while true,
        /// Cancel requests cancellation instead of closing the window.
        /// </summary>
        private bool _IsUploading = false;

        public bool IsUploading
        {
            get { return _IsUploading; }
            set
            {
                _IsUploading = value;
                OnPropertyChanged(() => IsUploading);
            }
        }

        /// <summary>
        /// Export progress, set to 30, 60 and 100 after the image, PDF and data stages; UploadRate
        /// uses the same steps for the three uploads.
        /// </summary>
        private int _RarRate = 0;

        public int RarRate
        {
            get { return _RarRate; }
            set
            {
                _RarRate = value;
                OnPropertyChanged(() => RarRate);
            }
        }

        private int _UploadRate = 0;

        public int UploadRate
        {
            get { return _UploadRate; }
            set
            {
                _UploadRate = value;
                OnPropertyChanged(() => UploadRate);
            }
        }

        public ICommand CancelCommand { get; set; }

        public ICommand ConfirmCommand { get; set; }

        public ICommand BrowseRuleCommand { get; set; }

        public ICommand TypeSelectCommand { get; set; }

        public ICommand RuleCheckCommand { get; set; }

        public ICommand AuthoritySelectCommand { get; set; }

        /// <summary>
        /// Read once from application settings when the class is first used;
        /// BrowseRuleCommandExecute appends the rules page path to it.
        /// </summary>
        private static readonly string WebSiteAdress = ApplicationSettingsFactory.GetApplicationSettings().MainWebSite;

        #endregion 属性

        /// <summary>
        /// The PDF finish subscription made here is removed in Dispose, so finish messages stop
        /// reaching this instance once it is disposed.
        /// </summary>
        public StartPublicViewModel()
        {
            Name = "发布图表到社区";
            Height = 410;
            Width = 654;
            ResizeMode = System.Windows.ResizeMode.NoResize;
            CancelCommand = new Telerik.Windows.Controls.DelegateCommand(CancelCommandExecute);
            ConfirmCommand = new Telerik.Windows.Controls.DelegateCommand(ConfirmCommandExecute);
            BrowseRuleCommand = new Telerik.Windows.Controls.DelegateCommand(BrowseRuleCommandExecute);
            TypeSelectCommand = new Telerik.Windows.Controls.DelegateCommand(TypeSelectCommandExecute);
            RuleCheckCommand = new Telerik.Windows.Controls.DelegateCommand(RuleCheckCommandExecute);
            AuthoritySelectCommand = new Telerik.Windows.Controls.DelegateCommand(AuthoritySelectCommandExecute);
            CanConfirm = false;
            FileAuthoritys = new List<CommunnityFileAuthorityModel>();
            FirstTypes = new List<CommunityFileTypeModel>();
            SecondTypes = new List<CommunityFileTypeModel>();
            ButtonText = "确定";
            MessageEventBus.Instance.Subscribe(MessageTokens.CommunityDiagramPDFExportFinish, CommunityDiagramPDFExportFinishExecute);
        }

        /// <summary>
        /// Loads the lists on a background task while the busy overlay shows; IsBusy is cleared
        /// only on success, so a failure leaves the overlay up with the error text.
        /// </summary>
        public override void Initialized()
        {
            IsBusy = true;
            BusyContent = "正在加载数据，请稍后……";
            Task.Factory.StartNew(() =>
            {
                try
                {
                    FirstTypes = GetFileType();
                    // Preselects the first industry but does not fill SecondTypes; that happens
                    // only when TypeSelectCommand runs, and until then CanConfirm stays false.
                    FirstSelectType = FirstTypes.FirstOrDefault();
                    FileAuthoritys = GetFileAuthority();
                    var defaultModel = FileAuthoritys.FirstOrDefault();
                    // Marks the first access level as selected, so StartUpload normally finds a
                    // selected entry.
                    if (defaultModel != null) defaultModel.AuthoritySelect = true;
                    //获取默认分类
                    var categorys = WebApiClient.Post<List<CommunityCategoryDto>>("Community/api/services/app/ModuleCategroy/WPFQueryAll", null, null, null, "");
                    if (categorys != null)
                    {
                        // Picks the first category whose name contains diagramType, else the first
                        // category; an empty list makes First throw, which the catch reports
                        // through BusyContent.
                        var sCategory = categorys.Find(T => T.categoryName.Contains(diagramType));
                        if (sCategory != null)
                            ShareCategory = sCategory.categoryId;
                        else
                            ShareCategory = categorys.First().categoryId;
                    }
                    IsBusy = false;
                }
                catch (Exception ex)
                {
                    BusyContent = "加载数据异常，请关闭窗体检查网络，稍后重试！";
                    ex.CatchAndLog();
                }
            });
        }

        /// <summary>
        /// Reads only the keys it knows, each one optional; "data" is used only when it is a byte
        /// array, and it also starts the thumbnail decoding.
        /// </summary>
        public override void InitParm(Dictionary<string, object> param = null)
        {
            if (param != null)
            {
                if (param.ContainsKey("taskid"))
                {
                    taskId = param["taskid"].ToString();
                }
                if (param.ContainsKey("diagramid"))
                {
                    diagramId = param["diagramid"].ToString();
                }
                if (param.ContainsKey("diagramtype"))
                {
                    diagramType = param["diagramtype"].ToString();
                }
                if (param.ContainsKey("data"))
                {
                    byte[] tempImgByte = param["data"] as byte[];
                    if (tempImgByte != null)
                    {
                        imgByte = tempImgByte;
                        GetThumbNail(tempImgByte);
                    }
                }
            }
        }

        #region 命令

        /// <summary>
        /// While uploading, this only raises isCancel and shows the cancel text; running stages
        /// stop at their next isCancel check, and the non-empty text then routes the continuation
        /// to ReSetUploadStatu. Otherwise it closes the window.
        /// </summary>
        private void CancelCommandExecute(object obj)
        {
            if (IsUploading)
            {
                isCancel = true;
                LoadingText = "用户已取消";
            }
            else
            {
                this.Windowbase.Close();
            }
        }

        private bool isCancel = false;

        /// <summary>
        /// Returns when CanConfirm is false; clearing it immediately afterwards stops a double
        /// click from starting the pipeline twice.
        /// </summary>
        private void ConfirmCommandExecute(object obj)
        {
            if (!CanConfirm)
                return;
            LoadingText = string.Empty;
            CanConfirm = false;
            if (!Directory.Exists(foldPath))
                Directory.CreateDirectory(foldPath);
            // Resets export progress before the first stage; UploadRate is not reset here, because
            // ReSetUploadStatu handles it after a failure.
            RarRate = 0;
            StartDiagramImgExport();
        }

        private void BrowseRuleCommandExecute(object obj)
        {
            WebApiClient.Navigate(WebSiteAdress + "/communitytos");
        }

        /// <summary>
        /// Fills SecondTypes from the chosen industry's children and selects the first child;
        /// SecondSelectType's setter then re-runs CanConfirmMethod against the new list. An
        /// industry with no children leaves CanConfirm false.
        /// </summary>
        private void TypeSelectCommandExecute(object obj)
        {
            if (FirstSelectType != null)
            {
                SecondTypes = FirstSelectType.ChildrenTypes;
                SecondSelectType = SecondTypes.FirstOrDefault();
            }
        }

        private void RuleCheckCommandExecute(object obj)
        {
            CanConfirmMethod();
        }

        /// <summary>
        /// Makes the access levels behave as a single choice: it clears every flag, then sets the
        /// one passed in; an argument of any other type is ignored.
        /// </summary>
        private void AuthoritySelectCommandExecute(object obj)
        {
            if (obj is CommunnityFileAuthorityModel model)
            {
                FileAuthoritys.ForEach(t => t.AuthoritySelect = false);
                model.AuthoritySelect = true;
                CanConfirmMethod();
            }
        }

        #endregion 命令

        #region 初始化列表

        /// <summary>
        /// 获取文件类型
        /// </summary>
        /// <returns></returns>
        private List<CommunityFileTypeModel> GetFileType()
        {
            // Maps the industry DTO tree onto two levels of type models, reading no deeper than
            // the first child level; a null response yields an empty list.
            List<CommunityFileTypeModel> types = new List<CommunityFileTypeModel>();
            var dtoIndustries = WebApiClient.Post<List<CommunityIndustryDto>>("Community/api/services/app/Industries/WPFQueryAll", null, null, null, "");
            if (dtoIndustries != null)
            {
                foreach (var dtoIndustry in dtoIndustries)
                {
                    CommunityFileTypeModel model = new CommunityFileTypeModel();
                    model.Id = dtoIndustry.id;
                    model.TypeName = dtoIndustry.industriesName;
                    var childrens = dtoIndustry.childrens;
                    if (childrens != null)
                    {
                        foreach (var dtoC in childrens)
                        {
                            model.ChildrenTypes.Add(new CommunityFileTypeModel()
                            {
                                Id = dtoC.id,
                                TypeName = dtoC.industriesName
                            });
                        }
                    }
                    types.Add(model);
                }
            }
            return types;
        }

        /// <summary>
        /// 获取文件访问权限
        /// </summary>
        /// <returns></returns>
        private List<CommunnityFileAuthorityModel> GetFileAuthority()
        {
            // A null response yields an empty list, which leaves no access level to select.
            List<CommunnityFileAuthorityModel> fileAuthoritys = new List<CommunnityFileAuthorityModel>();
            var dtoSharePowers = WebApiClient.Post<List<CommunitySharePowerDto>>("Community/api/services/app/PublishAuth/WPFQueryAll", null, null, null, "");
            if (dtoSharePowers != null)
            {
                foreach (var dtoSharePower in dtoSharePowers)
                {
                    fileAuthoritys.Add(new CommunnityFileAuthorityModel
                    {
                        Id = dtoSharePower.publishAuthId,
                        AuthorityName = dtoSharePower.publishAuthName
                    });
                }
            }
            return fileAuthoritys;
        }

        #endregion 初始化列表

        #region 方法

        /// <summary>
        /// 检查是否可以点击确定按钮
        /// </summary>
        public void CanConfirmMethod()
        {
            // Every condition must hold: a non-blank name, at least one second-level type, the
            // rules box checked and no upload running. For example, name "Plan" with two child
            // types, CheckRule true and no upload gives true, while a name of only spaces gives
            // false.
            if (string.IsNullOrWhiteSpace(CommunityFileName))
            {
                CanConfirm = false;
                return;
            }
            if (SecondTypes == null || SecondTypes.Count < 1)
            {
                CanConfirm = false;
                return;
            }
            if (!CheckRule)
            {
                CanConfirm = false;
                return;
            }
            if (IsUploading)
            {
                CanConfirm = false;
                return;
            }
            CanConfirm = true;
        }

        /// <summary>
        /// 获取图片缩略
        /// </summary>
        /// <param name="imgBytes"></param>
        private void GetThumbNail(byte[] imgBytes)
        {
            // A null array is ignored; otherwise decoding runs on a background task and assigns
            // Thumbnail when it finishes.
            if (imgBytes == null)
                return;
            Task.Factory.StartNew(() =>
            {
                Thumbnail = BitmapImageHelper.Byte2BitmapImage(imgBytes);
            });
        }

        /// <summary>
        /// 恢复上传 UI状态
        /// </summary>
        private void ReSetUploadStatu()
        {
            // Switches the button to the retry label and clears every path and tag so a retry runs
            // all stages fresh; CanConfirmMethod runs last, after IsUploading is false, so the
            // button can be enabled again.
            ButtonText = "重试";
            IsUploading = false;
            isCancel = false;
            RarRate = 0;
            UploadRate = 0;
            zipPath = "";
            imgPath = "";
            PDFPath = "";
            oSSzipPath = "";
            eTagZip = "";
            oSSimgPath = "";
            eTagImg = "";
            oSSPDFPath = "";
            eTagPDF = "";
            CanConfirmMethod();
        }

        #endregion 方法

        #region 导出图片

        private void StartDiagramImgExport()
        {
            // IsUploading is set before the task starts, so Cancel already requests cancellation
            // during this stage.
            IsUploading = true;
            LoadingText = "开始生成缩略内容";
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // The file name is a 16-hex-digit id from Encrypt16 followed by the user's
                    // name; for example, a name of "Plan" gives "<id>Plan.jpg" in foldPath. The
                    // fresh GUID keeps retries from reusing a name.
                    imgPath = Path.Combine(foldPath, Encrypt16(Guid.NewGuid().ToString()) + CommunityFileName + ".jpg");
                    File.WriteAllBytes(imgPath, imgByte);
                    RarRate = 30;
                    Thread.Sleep(1000);
                    // On cancel, this returns with the cancel text still in LoadingText, so the
                    // continuation resets.
                    if (isCancel)
                        return;
                    LoadingText = "";
                }
                catch (Exception ex)
                {
                    ex.CatchAndLog();
                    LoadingText = "生成缩略内容异常";
                }
            }).ContinueWith(t =>
            {
                // The continuation runs whatever the task's outcome, so the decision rests on
                // LoadingText alone.
                if (string.IsNullOrWhiteSpace(LoadingText))
                    StartDiagramPDFExport();
                else
                    ReSetUploadStatu();
            });
        }

        #endregion 导出图片

        #region 导出PDF

        /// <summary>
        /// Does not wait for the export: it publishes the start message with diagramId as sender
        /// and the target path as the argument, and the pipeline resumes when the finish message
        /// reaches the handler below.
        /// </summary>
        private void StartDiagramPDFExport()
        {
            LoadingText = "开始生成高清内容";
            MessageEventArgs args = new MessageEventArgs();
            args.Argument = Path.Combine(foldPath, Encrypt16(Guid.NewGuid().ToString()) + CommunityFileName + ".PDF");
            MessageEventBus.Instance.Publish(MessageTokens.CommunityDiagramPDFExportStart, diagramId, args);
        }

        private void CommunityDiagramPDFExportFinishExecute(object sender, MessageEventArgs eventArgs)
        {
            // Finish messages for other diagrams are ignored; the same check is repeated inside
            // the task as a pattern match.
            if (!(sender is string) || (string)sender != diagramId)
                return;
            Task.Factory.StartNew(() =>
            {
                if (sender is string code && diagramId == code)
                {
                    if (eventArgs == null || eventArgs.Argument == null)
                    {
                        LoadingText = "生成高清内容异常";
                        return;
                    }
                    // The argument is expected to be a tuple of an error and the written path. An
                    // error shows its message, and an empty path shows the generic error. Any
                    // other argument type leaves PDFPath untouched, so StartUpload's empty-path
                    // check stops the run later.
                    if (eventArgs.Argument is Tuple<Exception, string> tuple)
                    {
                        if (tuple.Item1 != null)
                        {
                            tuple.Item1.CatchAndLog();
                            if (tuple.Item1 != null)
                            {
                                LoadingText = tuple.Item1.Message;
                                return;
                            }
                            LoadingText = "生成高清内容异常";
                            return;
                        }
                        if (string.IsNullOrEmpty(tuple.Item2))
                        {
                            LoadingText = "生成高清内容异常";
                            return;
                        }
                        PDFPath = tuple.Item2;
                    }
                    // Progress moves to 60 even when the cancel check below then stops the run.
                    RarRate = 60;
                    if (isCancel)
                        return;
                    LoadingText = "";
                }
            }).ContinueWith(t =>
            {
                if (string.IsNullOrWhiteSpace(LoadingText))
                    StartDiagramExport();
                else
                    ReSetUploadStatu();
            });
        }

        #endregion 导出PDF

        #region 导出数据

        private void StartDiagramExport()
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    LoadingText = "开始生成图表数据";
                    // The diagram type "关系" selects the relation-chart export and the .tzfile
                    // extension; every other type uses the thinking-chart export and .tzorgfile.
                    int exportId = diagramType == "关系" ? (int)Enums.ChartTypeEnum.RelationChart : (int)Enums.ChartTypeEnum.ThinkingChart;
                    var zipName = diagramType == "关系" ? ".tzfile" : ".tzorgfile";
                    var zipFile = Path.Combine(foldPath, Encrypt16(Guid.NewGuid().ToString()) + CommunityFileName + zipName);
                    // zipPath is assigned only after ExportTask returns, so an exception here
                    // leaves it empty and the catch sets the error text.
                    CommunityExport.ExportTask(taskId, diagramId, zipFile, exportId);
                    zipPath = zipFile;
                    RarRate = 100;
                    if (isCancel)
                        return;
                    LoadingText = "";
                }
                catch (Exception ex)
                {
                    ex.CatchAndLog();
                    LoadingText = "开始生成图表数据异常";
                }
            }).ContinueWith(t =>
            {
                if (string.IsNullOrWhiteSpace(LoadingText))
                    StartUpload();
                else
                    ReSetUploadStatu();
            });
        }

        #endregion 导出数据

        #region 上传图表到社区

        /// <summary>
        /// 开始上传
        /// </summary>
        private void StartUpload()
        {
            Task.Factory.StartNew(() =>
            {
                // Set before the try, so every early return below, including a cancel, leaves a
                // non-empty text and the continuation resets instead of reporting success.
                LoadingText = "开始上传社区文件";
                try
                {
                    //获取上传临时授权
                    var ossStsClient = GetOssStsClient();
                    if (ossStsClient == null)
                    {
                        LoadingText = "网络异常，请重试";
                        LogLocalFactory.LogError("获取临时授权异常，请重试", null);
                        return;
                    }
                    OSSManager oSSManager = new OSSManager(ossStsClient.AccessKeyId,
                        ossStsClient.AccessKeySecret,
                        ossStsClient.SecurityToken,
                        ossStsClient.EndPoint,
                        ossStsClient.BucketName,
                        ossStsClient.DeadlineTime);

                    // All three local files must come from the earlier stages; this check also
                    // catches a PDF stage that finished without a path.
                    if (string.IsNullOrEmpty(imgPath) || string.IsNullOrEmpty(PDFPath) || string.IsNullOrEmpty(zipPath))
                    {
                        LoadingText = "社区文件上传异常，请重试";
                        LogLocalFactory.LogError("无法找到本地上传文件", null);
                        return;
                    }
                    if (isCancel) return;
                    //上传图片
                    FileInfo imgInfo = new FileInfo(imgPath);
                    // Each object key is the folder prefix for its kind ("cover", "pdf",
                    // "zipdata") followed by the local file name; the upload result carries the
                    // tag first and the stored path second.
                    string imgUpload = string.Format(SetOssFold(oSSManager, "cover") + imgInfo.Name);
                    var imgUploadResult = oSSManager.StartUpload(imgInfo.FullName, imgUpload);
                    eTagImg = imgUploadResult.Item1;
                    oSSimgPath = imgUploadResult.Item2;
                    UploadRate = 30;
                    if (isCancel) return;
                    //上传pdf
                    FileInfo pdfInfo = new FileInfo(PDFPath);
                    string pdfUpload = string.Format(SetOssFold(oSSManager, "pdf") + pdfInfo.Name);
                    var pdfUploadResult = oSSManager.StartUpload(pdfInfo.FullName, pdfUpload);
                    eTagPDF = pdfUploadResult.Item1;
                    oSSPDFPath = pdfUploadResult.Item2;
                    UploadRate = 60;
                    if (isCancel) return;
                    //上传data数据
                    FileInfo zipInfo = new FileInfo(zipPath);
                    string zipUpload = string.Format(SetOssFold(oSSManager, "zipdata") + zipInfo.Name);
                    var zipUploadResult = oSSManager.StartUpload(zipInfo.FullName, zipUpload);
                    eTagZip = zipUploadResult.Item1;
                    oSSzipPath = zipUploadResult.Item2;
                    UploadRate = 100;
                    if (isCancel) return;
                    //上传到社区图表接口
                    var fileAuthority = FileAuthoritys.FirstOrDefault(T => T.AuthoritySelect).Id;
                    var headers = new Dictionary<string, string>();
                    headers.Add("Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken));
                    var form = new PublishRequestDto()
                    {
                        Name = CommunityFileName,
                        ClientMapType = diagramType,
                        ServerMapType = ShareCategory,
                        IndustryType = SecondSelectType.Id,
                        Describe = CommunityFileDescribe,
                        SharePower = fileAuthority,
                        ImgTag = eTagImg,
                        ImgPath = oSSimgPath,
                        PDFTag = eTagPDF,
                        PDFPath = oSSPDFPath,
                        DataZipTag = eTagZip,
                        DataZipPath = oSSzipPath
                    };
                    // Success of this call is judged only by the absence of an exception, after
                    // which LoadingText is cleared.
                    WebApiClient.Post<bool>("Community/api/services/app/Diagrams/WPFAddDiagram", null, form, headers, "");
                    LoadingText = "";
                }
                catch (Exception ex)
                {
                    ex.CatchAndLog();
                    LoadingText = "社区文件上传异常，请重试";
                }
            }).ContinueWith(t =>
            {
                if (string.IsNullOrWhiteSpace(LoadingText))
                {
                    //全部完成后删除全部导出文件
                    CommunityExport.DeleteTempDirectory(foldPath);
                    // IsUploading must be false before calling CancelCommandExecute, otherwise
                    // that method would take the cancel branch instead of closing the window.
                    IsUploading = false;
                    CancelCommandExecute(null);
                    ToolDialog.ShowInfo("提交成功，3个工作日内完成审核，通过后将在图谱社区公开！");
                }
                else
                {
                    ReSetUploadStatu();
                }
            });
        }

        /// <summary>
        /// 获取OSS文件路径
        /// </summary>
        /// <returns></returns>
        private string SetOssFold(OSSManager oSSManager, string fild)
        {
            // Passes the segments "diagrams" and the given kind to UpLoadDir and returns its
            // result as the key prefix.
            List<string> currentList = new List<string>();
            currentList.Add("diagrams");
            currentList.Add(fild);
            return oSSManager.UpLoadDir(currentList);
        }

        /// <summary>
        /// 获取OSS 临时授权
        /// </summary>
        /// <returns></returns>
        private OssStsClientDto GetOssStsClient()
        {
            var headers = new Dictionary<string, string>();
            headers.Add("Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken));
            try
            {
                // Any exception is logged and turned into null, which StartUpload reports as a
                // network error.
                var result = WebApiClient.Request<OssStsClientDto>("Common/api/services/app/SampleData/QueryOSSInfo", new Dictionary<string, object>(), headers, "");
                return result;
            }
            catch (Exception ex)
            {
                ex.CatchAndLog();
            }
            return null;
        }

        /// <summary>
        /// 生成文件唯一性Id
        /// </summary>
        /// <param name="ConvertString"></param>
        /// <returns></returns>
        public string Encrypt16(string ConvertString)
        {
            // Hashes diagramId plus the input with MD5 over the system default encoding and keeps
            // bytes 4 through 11. BitConverter writes them as dash-separated hex pairs, and
            // removing the dashes leaves 16 uppercase hex digits.
            ConvertString = diagramId + ConvertString;
            var md5 = new MD5CryptoServiceProvider();
            string t2 = BitConverter.ToString(md5.ComputeHash(Encoding.Default.GetBytes(ConvertString)), 4, 8);
            t2 = t2.Replace("-", "");
            return t2;
        }

        /// <summary>
        /// 获取MD5
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public string GetMD5HashFromFile(System.IO.FileInfo file)
        {
            try
            {
                // Hashes the whole file stream and writes each of the 16 bytes as two lowercase
                // hex digits, giving 32 characters; any failure, including a missing file, is
                // rethrown wrapped in MiverioException.
                MD5 md5 = new MD5CryptoServiceProvider();
                //调用文本文件读取组件并且给它命名为 FileStream 对象
                using (System.IO.FileStream def_file = file.Open(System.IO.FileMode.Open))
                {
                    byte[] File_Bytes = md5.ComputeHash(def_file);
                    System.Text.StringBuilder strResult = new System.Text.StringBuilder();
                    for (int i = 0; i < File_Bytes.Length; i++)
                    {
                        //转化十六进制,获取哈希值 x2 为小写返回
                        strResult.Append(File_Bytes[i].ToString("x2"));
                    }
                    return strResult.ToString();
                }
            }
            catch (Exception ex)
            {
                throw new MiverioException("获取文件读取失败", ex);
            }
        }

        #endregion 上传图表到社区

        /// <summary>
        /// Removes the finish-message handler subscribed in the constructor, so the bus no longer
        /// calls into this disposed instance.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            MessageEventBus.Instance.UnSubscribe(MessageTokens.CommunityDiagramPDFExportFinish, CommunityDiagramPDFExportFinishExecute);
        }
    }
}
