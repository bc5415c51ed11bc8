/*
 * Loads data files into a window, matches each file or sheet against stored column-mapping
 * templates, and imports the recognised ones into the backend in batches. Selected files and
 * folders are read in parallel on a background task. Each header found becomes one
 * ImportFileViewModel row in Files, and the counts of total and recognised rows decide CanImport.
 * Starting an import groups the recognised rows by template type and runs each group through a
 * handler from ImportHandlerFactory, committing per file and then calling the service's
 * post-import step. InitParm must run before files are added, because it loads MapTemplates,
 * HeaderExtractRule and dataType, which all the matching code reads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;

using System.Threading.Tasks;
using System.Threading;
using System.Linq.Expressions;

using RelationshipDepict.Dto.Enum;
using RelationshipDepict.Import.Controls;
using RelationshipDepict.Import.ImportHandlers;
using RelationshipDepict.Dto;
using System.Collections.ObjectModel;
using RelationshipDepict.Interface;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Windows;
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Infrastructure.Core;
using Miverio.IA.Client.Cache;


namespace RelationshipDepict.Import.View
{
    [RegisterViewModelUrl(typeof(ImportView), "dataimport/importviewmodel", false)]
    public class ImportViewModel : TViewModelBase
    {
        /// <summary>
        /// Maps an import number (a GUID created per imported file or sheet) to the rows the
        /// backend reported as repeated for it. ViewRepeatDetailCommandExecute reads it, and an
        /// import number with no entry shows an empty list.
        /// </summary>
        private Dictionary<string, List<ImportBase>> RepeatData= new Dictionary<string, List<ImportBase>>();
        /// <summary>
        /// Collects ListName values returned by commits and post-import handling across the whole
        /// session. It is published, de-duplicated, only when the window closes and the list is
        /// non-empty.
        /// </summary>
        private List<string> TargetList = new List<string>();
        /// <summary>
        /// 导入时是否带上任务编号
        /// </summary>
        public string TaskId { get; set; }

        /// <summary>
        /// A new source is created for each batch of added files and for each import run. Cancel
        /// commands, the progress window and Dispose all signal whichever source is current at that
        /// moment.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;
        /// <summary>
        /// Caps how many files CreateFile reads at once, using the configured degree of
        /// parallelism.
        /// </summary>
        private ParallelOptions parallelOptions;

        /// <summary>
        /// Starts as the type of the default template loaded in InitParm. StartImportHandler
        /// overwrites it with each imported file's template type, so after an import it holds the
        /// type of the last file processed.
        /// </summary>
        private TemplateTypes dataType;

        /// <summary>
        /// Static, so every instance of this view model shares the list; InitParm replaces it, and
        /// RefreshTemplateMap and ReMapTemplate modify it in place or replace it.
        /// </summary>
        public static List<MapTemplate> MapTemplates { get; internal set; }
        /// <summary>
        /// Holds the account-side templates that bank-statement and call-record imports also try
        /// against sheets the main templates did not match.
        /// </summary>
        public static List<MapTemplate> AccountMapTemplates { get; internal set; } = new List<MapTemplate>();

        /// <summary>
        /// 表头提取规则
        /// </summary>
        public static TableHeaderExtractRule HeaderExtractRule { get; private set; }

        /// <summary>
        /// 映射表头
        /// </summary>
        public static List<TableHeader> TableHeaders { get; internal set; }

        /// <summary>
        /// 最多可导入的文件数
        /// </summary>
        public static int MaxFilesCount { get; private set; } = 500;

        /// <summary>
        /// Also passed as the filter when whole folders are scanned in SelecteFileCommandExecute,
        /// so folder contents are limited to the same extensions.
        /// </summary>
        public static string FileFilter = "数据文件|*.csv;*.xlsx;*.xls;*.txt;*.pdf;*.et;*.html;*.htm;*.dat";
        /// <summary>
        /// Stays empty unless the type name is one of the three listed in InitParm. It is passed to
        /// HCommand when StartImportCommand is built.
        /// </summary>
        private string ByryingPointType = string.Empty;
        /// <summary>
        /// Replaced at the start of each template-type group in StartImport and used by
        /// StartImportHandler for every file of that group.
        /// </summary>
        private BaseImportHandler importHandler;

        private bool hasInvalidData = false;
        private ObservableCollection<ImportFileViewModel> files;
        private ImportStateTypes importState;
        private bool canImport;

        /// <summary>
        /// Backs TotalFilesCount; the Files count and these counters are updated together in the
        /// add and delete paths.
        /// </summary>
        private int totalFilesCount;
        private int sucessFilesCount;
        /// <summary>
        /// Counts files processed across every group of one import run. StartImportCommandExecute
        /// resets it, and StartImport drives the progress bar from it against totalCount.
        /// </summary>
        private int index;
        private int totalCount;
        /// <summary>
        /// True when the recognised files span more than one template type. The account-type branch
        /// in StartImport then leaves the progress window's final flags to another group.
        /// </summary>
        private bool hasTwoKindData;

        /// <summary>
        /// 是否有错误数据
        /// </summary>
        public bool HasInvalidData
        {
            get
            {
                return hasInvalidData;
            }
            set
            {
                hasInvalidData = value;
                this.OnPropertyChanged("HasInvalidData");
            }
        }

        /// <summary>
        /// 导入文件列表
        /// </summary>
        public ObservableCollection<ImportFileViewModel> Files
        {
            get
            {
                return files;
            }
            set
            {
                files = value;
                this.OnPropertyChanged("Files");
            }
        }

        /// <summary>
        /// 导入状态
        /// </summary>
        public ImportStateTypes ImportState
        {
            get
            {
                return importState;
            }
            set
            {
                importState = value;
                this.OnPropertyChanged("ImportState");
            }
        }

        /// <summary>
        /// 是否可以导入
        /// </summary>
        public bool CanImport
        {
            get
            {
                return canImport;
            }
            set
            {
                canImport = value;
                this.OnPropertyChanged("CanImport");
                // The two computed properties below depend on CanImport, so their change
                // notifications are raised here as well.
                this.OnPropertyChanged("IsImportButtonEnable");
                this.OnPropertyChanged("IsNeedHightLight");
            }
        }

        /// <summary>
        /// 导入按钮是否可用
        /// </summary>
        public bool IsImportButtonEnable
        {
            get
            {
                // Disabled while busy, even when recognised files exist.
                return CanImport && !IsBusy;
            }
        }

        /// <summary>
        /// 是否需要高亮提示
        /// </summary>
        public bool IsNeedHightLight
        {
            get
            {
                // Highlights only when files were added but none can be imported, for example when
                // 3 files are listed and 0 are recognised.
                return !CanImport && TotalFilesCount > 0;
            }
        }

        /// <summary>
        /// 文件总数
        /// </summary>
        public int TotalFilesCount
        {
            get
            {
                return totalFilesCount;
            }
            set
            {
                totalFilesCount = value;
                this.OnPropertyChanged("TotalFilesCount");
            }
        }

        /// <summary>
        /// 识别成功的文件数
        /// </summary>
        public int SucessFilesCount
        {
            get
            {
                return sucessFilesCount;
            }
            set
            {
                sucessFilesCount = value;
                // JudgeCanImport runs before the notification, so CanImport is already current
                // when the new count reaches the view.
                JudgeCanImport();
                this.OnPropertyChanged("SucessFilesCount");
            }
        }

        /// <summary>
        /// 默认模板
        /// </summary>
        public MapTemplate DefaultMapTemplate { get; set; }

        /// <summary>
        /// Captured from the view by GridViewLoadCommandExecute, so it stays null until the grid
        /// loads; both rebind calls check for that.
        /// </summary>
        private HGridView GridView { get; set; }

        public DelegateCommand SelecteFileCommand { get; private set; }
        /// <summary>
        /// Created in InitParm rather than here, because it needs ByryingPointType, which is known
        /// only once the template type is read.
        /// </summary>
        public HCommand StartImportCommand { get; private set; }
        public DelegateCommand FilePreviewCommand { get; private set; }
        public DelegateCommand FileDeleteCommand { get; private set; }
        public DelegateCommand CancelCommand { get; private set; }
        public DelegateCommand CompleteCommand { get; private set; }
        public DelegateCommand FileOpenCommand { get; private set; }
        public DelegateCommand OpenFilePathCommand { get; }
        public DelegateCommand ViewRepeatDetailCommand { get; private set; }
        public DelegateCommand ViewInvalidMessageCommand { get; private set; }
        public DelegateCommand SetTemplateCommand { get; private set; }
        public DelegateCommand GridViewLoadCommand { get; private set; }

        /// <summary>
        /// Builds the commands and the empty Files collection. The static TableHeaders list is
        /// replaced on every construction.
        /// </summary>
        public ImportViewModel()
        { 
            Height = 600;
            Width = 1000;
            CanMaxBox=true;

            SelecteFileCommand = new DelegateCommand(SelecteFileCommandExecute);
            FilePreviewCommand = new DelegateCommand(FilePreviewCommandExecute);
            SubmitTemplateCommand = new DelegateCommand(SubmitTemplateCommandExecute);
            FileDeleteCommand = new DelegateCommand(FileDeleteCommandExecute);
            CancelCommand = new DelegateCommand(CancelCommandExecute);
            CompleteCommand = new DelegateCommand(CompleteCommandExecute);
            FileOpenCommand = new DelegateCommand(FileOpenCommandExecute);
            OpenFilePathCommand = new DelegateCommand(OpenFilePathCommandExecute);
            ViewRepeatDetailCommand = new DelegateCommand(ViewRepeatDetailCommandExecute);
            ViewInvalidMessageCommand = new DelegateCommand(ViewInvalidMessageCommandExecute);
            TemplatebtnCommand = new DelegateCommand(TemplatebtnCommandExecute);
            SetTemplateCommand = new DelegateCommand(SetTemplateCommandExecute);
            GridViewLoadCommand = new DelegateCommand(GridViewLoadCommandExecute);

            files = new ObservableCollection<ImportFileViewModel>();
            TableHeaders = new List<TableHeader>();

            parallelOptions = new ParallelOptions();
            parallelOptions.MaxDegreeOfParallelism = SystemConfig.MaxDegreeOfParallelism;
            // The subscription lets template edits made elsewhere re-match the listed files.
            // Dispose removes it.
            MessageEventBus.Instance.Subscribe(MessageTokens.UpdateDataTemplate, RefreshTemplateMap);
        }

        /// <summary>
        /// 初始化参数
        /// </summary>
        /// <param name="param"></param>
        public override void InitParm(Dictionary<string, object> param = null)
        {
            // Expects ExtraData to be a dictionary carrying a "TemplateType" entry. Without that
            // entry it returns before loading templates, naming the window or creating
            // StartImportCommand. A missing dictionary throws and is shown through
            // ExceptionHelper.
            try
            {
                base.InitParm(param);
                var extraData = ExtraData as Dictionary<string, object>;
                TemplateTypes templateType;
                if (extraData.ContainsKey("TemplateType"))
                {
                    templateType = (TemplateTypes)extraData["TemplateType"];
                }
                else
                {
                    return;
                }
                if (extraData.ContainsKey("TaskId"))
                {
                    TaskId = extraData["TaskId"].ToString();
                }
                // GetAllMapTemplateByTemplateType appends the default template last and also sets
                // DefaultMapTemplate as a side effect.
                MapTemplates = GetAllMapTemplateByTemplateType(templateType);
                if (MapTemplates != null)
                {
                    // The default template is found by its fixed name, and dataType, the header
                    // extraction rule and the mapping headers all come from it.
                    var defaultTemplate = MapTemplates.FirstOrDefault(T => T.Name == MapTemplate.DefaultTemplateName);
                    dataType = (TemplateTypes)defaultTemplate.TemplateType;
                    if (SystemConfig.TableHeaderExtractRuleDic.ContainsKey(defaultTemplate.TemplateType))
                    {
                        HeaderExtractRule = SystemConfig.TableHeaderExtractRuleDic[defaultTemplate.TemplateType];
                    }
                    RefreshTableHeaders(defaultTemplate);
                }
                // Bank-statement and call-record imports get their own display names and load a
                // second, account-side template list. For other types the name is the enum name
                // with "模板" stripped. The second load also resets DefaultMapTemplate to the
                // account-side default.
                string typeName = string.Empty;
                if (templateType == TemplateTypes.银行流水模板)
                {
                    typeName = "资金";
                    AccountMapTemplates = GetAllMapTemplateByTemplateType(TemplateTypes.开户信息模板);
                }
                else if (templateType == TemplateTypes.话单清单模板)
                {
                    typeName = "话单";
                    AccountMapTemplates = GetAllMapTemplateByTemplateType(TemplateTypes.手机资料模板);
                }
                else
                {
                    typeName = templateType.ToString().Replace("模板", "");
                }
                Name = "导入" + typeName + "数据文件";
                // Only these three type names get a value; every other type leaves
                // ByryingPointType empty.
                if (typeName == "资金" || typeName == "话单" || typeName == "人员")
                {
                    ByryingPointType = typeName + "导入";
                }
                StartImportCommand = new HCommand(StartImportCommandExecute, ByryingPointType);
                // Clearing Files here lets TemplateTypeChanged reuse the same window for another
                // type without keeping rows matched against the old templates.
                Files.Clear();
                // Reloads the CSV and TXT separators from the server settings each time parameters
                // are set.
                GetSeparators();
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex);
            }
        }

        public override void Initialized()
        {
            // On close, publishes the data type and the distinct target names so that other views
            // can refresh. Nothing is published when no import produced names.
            Windowbase.ClosedCommand = new DelegateCommand((obj) =>
            {
                if(TargetList.Count>0)
                {
                    MessageEventArgs messageEventArgs = new MessageEventArgs
                    {
                        EventType = "ImportComplated",
                        Argument = new object[] { dataType.ToString(), TargetList?.Distinct()?.ToList() }
                    };
                    MessageEventBus.Instance.Publish(MessageTokens.RefreshurFromImportData, this, messageEventArgs);
                }
            }
            );
            // Runs after the window exists, so the download manager's callbacks can show dialogs
            // over it.
            DownloadInit();
        }

        #region 加载Excel文件

        /// <summary>
        /// 获取可处理文件的列表
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        internal List<ImportFileViewModel> CreateFile(string file)
        {
            // Returns one entry per header found in the file. For most types only the first header
            // is kept. When reading throws, the file falls back to HTML-style parsing and
            // otherwise comes back as a single unmatched, non-editable entry carrying an error
            // message.
            List<ImportFileViewModel> fileList = new List<ImportFileViewModel>();
            ImportFileViewModel fileVm = new ImportFileViewModel();
            fileVm.FilePath = file;
            fileVm.FileName = System.IO.Path.GetFileName(file);
            try
            {
               
                fileVm.dataType = dataType;
                var fileReader = fileVm.FileReader;
                // 该处返回可能含有多个表头的行列表，由于电子表格中的逻辑，目前只能是用多个Sheet表示多个表头。
                // 1.只有一个表头（一个Sheet），Sheet可能为空，也可能是有效的Sheet名；
                // 2.多个表头（多个Sheet），每个Sheet一个表头。
                var indexs = fileReader.GetTableHeader(HeaderExtractRule);
                // Every entry built here shares the same reader instance. DisposeFileReader
                // therefore releases it only once every entry for that path has finished.
                foreach (var index in indexs)
                {
                    fileVm = new ImportFileViewModel();
                    fileVm.ComFileReader = fileReader;
                    fileVm.FilePath = file;
                    fileVm.FileName = System.IO.Path.GetFileName(file);
                    fileVm.HeaderIndex = index;
                    // The row count is taken per sheet; a null SheetName is passed through as it
                    // is.
                    fileVm.DataRows = fileVm.ComFileReader.LinesCount(fileVm.HeaderIndex?.SheetName);
                    fileVm.Sheets = new ObservableCollection<ExcelSheet>(fileVm.ComFileReader.GetSheets());
                    fileVm.Sheet = fileVm.HeaderIndex?.SheetName;
                    fileVm.TemplateName = $"{DateTime.Now}数据导入";
                    // -1 marks "no template type chosen yet". FileMapTemplate and the preview
                    // command both test for it.
                    fileVm.TemplateType = -1;
                    FileMapTemplate(fileVm, MapTemplates);
                    fileList.Add(fileVm);
                    // Only the listed types may yield several entries per file, one per header.
                    // Any other type stops after the first header.
                    if (dataType != TemplateTypes.话单清单模板 && dataType != TemplateTypes.银行流水模板
                        && dataType != TemplateTypes.开户信息模板 && dataType != TemplateTypes.手机资料模板 && dataType != TemplateTypes.特服号模板 && dataType != TemplateTypes.基站码模板 && dataType != TemplateTypes.人员模板)
                    {
                        break;
                    }
                }
            }
            catch(Exception ex)
            {
                // fileVm is either the entry created before the loop or the last one built inside
                // it, depending on where the exception was thrown. The Contains check keeps an
                // entry already added in the loop from being listed twice.
                var r=CreateFileFromHTML(file, ref fileVm);
                if(!fileList.Contains(fileVm))
                {
                    fileList.Add(fileVm);
                }
                // When HTML parsing produced rows, the entry has already been matched by
                // FileMapTemplate, so it is returned without the error state below.
                if(r)
                {
                    return fileList;
                }

            
                fileVm.FileState = FileStateTypes.不匹配;
                fileVm.FileMatchState = FileMatchState.不匹配;
                string message = string.Empty;

                // Both the English and the Chinese wording of the sharing-violation message are
                // checked, so a file locked by another program gets its own message under either
                // system language.
                if (ex.Message.Contains("it is being used by another process")||ex.Message.IndexOf(@"正由另一进程使用，因此该进程无法访问此文件")!=-1)
                {
                    message = "文件正被其它程序打开，请先关闭该文件!";
                    fileVm.Message = "文件无法打开，请检查文件";
                }
                else
                {
                    message = "文件识别出错，无法导入！";
                    fileVm.Message = "文件识别出错，无法导入！";
                }
                fileVm.TemplateType = -1;
                fileVm.IsShowSubmitTemplate = true;
                fileVm.IsEnableSubmitTemplate = false;
                fileVm.IsEdit = false;
                ExceptionHelper.CatchAndLog(ex, message);
            }

            return fileList;
        }
        //由于是将html作为excel
        private bool CreateFileFromHTML(string file, ref ImportFileViewModel fileVm)
        {
            // Only opening-account and bank-statement types are tried. Any other type, an empty
            // table or an exception leaves the result false.
            bool a=false;
            try
            {

                //暂时只支持银行流水和开户信息作为excel读取
                if (dataType == TemplateTypes.开户信息模板 || dataType == TemplateTypes.银行流水模板)
                {
                    var dt = HtmlFileRead(file);
                    if (dt!=null&&dt.Rows.Count>0)
                    {
                        //自动进行匹配列名
                        TableHeaderIndex headerIndex = new TableHeaderIndex();
                        headerIndex.Header=new List<string>();
                        for(int i = 0; i < dt.Columns.Count; i++)
                        {
                            headerIndex.Header.Add(dt.Columns[i].ColumnName);
                        }
                        // Column names become the header as they are and are marked as matching
                        // the extraction rule. Row 0 is used as the header row because the table
                        // already has named columns.
                        headerIndex.IsRule = true;
                        headerIndex.RowIndex = 0;
                        fileVm.FilePath = file;
                        fileVm.FileName = System.IO.Path.GetFileName(file);
                        fileVm.HeaderIndex = headerIndex;
                        fileVm.DataRows = dt.Rows.Count;
                        fileVm.DataTable = dt;
                        fileVm.TemplateName = $"{DateTime.Now}数据导入";
                        fileVm.TemplateType = -1;
                        FileMapTemplate(fileVm, MapTemplates);
                        a = true;
                    }

                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.CatchAndLog(ex);
                a = false;
            }

            return a;
        }
        /// <summary>
        /// 文件匹配模板
        /// </summary>
        /// <param name="fileVm"></param>
        /// <param name="mapTemplates"></param>
        private void FileMapTemplate(ImportFileViewModel fileVm, List<MapTemplate> mapTemplates)
        {
            // A file with no detected header cannot be matched at all, so it goes straight to "set
            // a template" with submission enabled.
            if(fileVm.HeaderIndex == null)
            {
                fileVm.FileState = FileStateTypes.不匹配;
                fileVm.FileMatchState = FileMatchState.不匹配;
                fileVm.Message = "请设置模板";
                fileVm.IsShowSubmitTemplate = true;
                fileVm.IsEnableSubmitTemplate = true;
                return;
            }
            // 按照导入模板的映射个数降序排列，后导入的模板在前，相同映射个数则优先使用后导入的模板
            var maps = mapTemplates.OrderByDescending(T => T.Maps.Count).ThenByDescending(T => T.CreateTime);
            // Templates with more mappings are tried first, and ties go to the newer CreateTime.
            // For example, if a 5-mapping and a 3-mapping template both fit the header, the
            // 5-mapping one wins. A template fits only when every mapped cell name, after
            // RemoveExtraKeyString, appears in the header.
            bool match = false;
            foreach (var map in maps)
            {
                // A mapping with a null MapCellName is checked as Contains(null), which matches
                // only when the header itself holds a null entry.
                if (map.Maps.All(T => fileVm.HeaderIndex.Header.Contains(T.MapCellName == null ? null : StringHelper.RemoveExtraKeyString(T.MapCellName))))
                {
                    match = true;
                    fileVm.Template = map;
                    fileVm.TemplateName = map.Name;
                    fileVm.TemplateRemark = map.Remark;
                    fileVm.FileState = FileStateTypes.识别成功;
                    fileVm.FileMatchState = FileMatchState.识别成功;
                    fileVm.Message = "可以导入";
                    fileVm.TemplateType = map.TemplateType;
                    fileVm.IsShowSubmitTemplate = false;
                    fileVm.IsEnableSubmitTemplate = false;
                    fileVm.TemplateOrigin = map.Origin;
                    fileVm.TemplateArea = map.Area;
                    break;
                }
            }
            if (match)
            {
                return;
            }
            // A header that does not follow the extraction rule is marked unmatched. A
            // rule-following header whose type is still -1 becomes "unrecognised" and takes the
            // first template's type. A rule-following header that already has a type keeps its
            // state unchanged.
            if (fileVm.HeaderIndex == null || (fileVm.HeaderIndex != null && !fileVm.HeaderIndex.IsRule))
            {
                fileVm.FileState = FileStateTypes.不匹配;
                fileVm.FileMatchState = FileMatchState.不匹配;
                fileVm.Message = "请设置模板";
                fileVm.IsShowSubmitTemplate = true;
                fileVm.IsEnableSubmitTemplate = true;
            }
            else if (fileVm.HeaderIndex != null && fileVm.HeaderIndex.IsRule && fileVm.TemplateType == -1)
            {
                // FirstOrDefault is called on the passed list; for lists built by
                // GetAllMapTemplateByTemplateType that list always holds at least the default
                // template.
                fileVm.FileState = FileStateTypes.未识别;
                fileVm.FileMatchState = FileMatchState.未识别;
                fileVm.Message = "请设置模板";
                fileVm.TemplateType = mapTemplates.FirstOrDefault().TemplateType;
                fileVm.IsShowSubmitTemplate = true;
                fileVm.IsEnableSubmitTemplate = true;
            }
        }

        private void AddFiles_BackgroundWorkerDoWork(List<string> files)
        {
            // Starts the background work and returns at once. IsBusy, which the caller set, is
            // cleared on the background task after every file has been processed.
            if (files == null)
            {
                return;
            }

            // A fresh source per batch of added files, so cancelling one batch does not affect the
            // next.
            cancellationTokenSource = new CancellationTokenSource();
            Task.Factory.StartNew(() =>
            {
                Parallel.ForEach(files, parallelOptions, (string T, ParallelLoopState state) =>
                {
                    // Stop prevents further iterations from starting; the current iteration still
                    // reads its file.
                    if (cancellationTokenSource.IsCancellationRequested)
                    {
                        state.Stop();
                    }
                    var fileVms = CreateFile(T);
                    // For bank statements and call records, entries left unmatched but still
                    // editable are retried with the account-side header rule and templates.
                    if(dataType == TemplateTypes.银行流水模板 || dataType == TemplateTypes.话单清单模板)
                    {
                        var unMatchedVms= fileVms.Where(a => a.FileMatchState == FileMatchState.不匹配 && a.IsEdit);
                        MatchByAccountTemplateAgain(unMatchedVms);
                    }
                    
                    // Files and both counters are bound to the view, so they are changed on the UI
                    // thread. Adding to SucessFilesCount also re-runs JudgeCanImport.
                    ViewModelBase.InvokeOnUIThread(() =>
                    {
                        int successCount = 0;
                        int totalCount = 0;
                        foreach (var fileVm in fileVms)
                        {
                            Files.Add(fileVm);
                            totalCount++;
                            if (fileVm.FileMatchState == FileMatchState.识别成功)
                            {
                                successCount++;
                            }
                        }
                        SucessFilesCount += successCount;
                        TotalFilesCount += totalCount;
                    });
                });
                // The final JudgeCanImport runs after every file has finished, even when none were
                // recognised.
                IsBusy = false;
                JudgeCanImport();
            });
        }
        /// <summary>
        /// 匹配账户类型数据的模板
        /// </summary>
        /// <param name="fileVms"></param>
        private void MatchByAccountTemplateAgain(IEnumerable<ImportFileViewModel> fileVms)
        {
            // Re-reads each file's headers with the extraction rule of the account type that pairs
            // with the current data type. It keeps the first rule-following header on the entry's
            // sheet, or any such header when no sheet is set. Each entry is then matched against
            // AccountMapTemplates; failures are logged.
            try
            {
                var account_mapTemplates = AccountMapTemplates;
                TableHeaderExtractRule accountHeaderExtractRule;
                if (dataType == TemplateTypes.银行流水模板)
                {
                    accountHeaderExtractRule = SystemConfig.TableHeaderExtractRuleDic[(int)TemplateTypes.开户信息模板];
                }
                else
                {
                    accountHeaderExtractRule = SystemConfig.TableHeaderExtractRuleDic[(int)TemplateTypes.手机资料模板];
                }
                // Entries with no rule-following header keep their old HeaderIndex but are still
                // matched against the account templates.
                foreach (var fileVm in fileVms)
                {
                    var indexs = fileVm.FileReader.GetTableHeader(accountHeaderExtractRule);
                    if (indexs.Any(a => (a.SheetName == fileVm.Sheet || (string.IsNullOrEmpty(fileVm.Sheet))) && a.IsRule))
                    {
                        fileVm.HeaderIndex = indexs.FirstOrDefault(a => (a.SheetName == fileVm.Sheet || (string.IsNullOrEmpty(fileVm.Sheet))) && a.IsRule);
                    }
                    FileMapTemplate(fileVm, account_mapTemplates);

                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.CatchAndLog(ex);
            }

        }
        #endregion

        #region 导入
        private void StartImportCommandExecute(object obj)
        {
            // Only recognised rows are imported. With none, it informs the user and stops.
            // Otherwise it opens the progress window and runs the groups one after another on a
            // background task.
            index = 0;
            var files = Files.Where(T => T.FileMatchState == FileMatchState.识别成功).ToList();
            totalCount = files.Count();
            if (totalCount == 0)
            {
                CanImport = false;
                ToolDialog.ShowInfo("没有可供导入的文件");
                return;
            }

            // Each group holds files of a single template type, and the groups are processed in
            // descending order of the type's value.
            var importGroups = files.GroupBy(a => a.Template.TemplateType).OrderByDescending(a => a.Key);
            hasTwoKindData = importGroups.Count() > 1;
            IsBusy = true;
            BusyContent = "正在导入数据，请耐心等待！";
            cancellationTokenSource = new CancellationTokenSource();

            // The import is started inside the window-opened callback, so the progress view model
            // exists before any progress is reported to it.
            NavigationService.OpenWindow<RsMessageWindow>(new Uri("tortavio://ImportProgressViewModel"), viewModel =>
            {
                var vm = viewModel as ImportProgressViewModel;
                vm.CancelCommand = new DelegateCommand(c =>
                {
                    ImportState = ImportStateTypes.取消导入;
                    vm.Message = "正在取消操作";
                    if (cancellationTokenSource != null)
                    {
                        // This cancels the source shared by every group of the current import,
                        // so groups not yet started are skipped as well.
                        cancellationTokenSource.Cancel();
                    }
                });
                vm.ViewSameBillRepeateCommand = new DelegateCommand(v =>
                {
                    PopupWindow("BankRepeatViewModel", "银行重复交易流水详情", null, null, null, vm.SameBillRepeatList);
                });
                Task.Run(() =>
                {
                    vm.IsBusy = true;
                    vm.IsImporting = true;
                    vm.TotalCount = totalCount;
                    // Clears the cached bill template types before importing, so later reads fetch
                    // them again.
                    DataCache.Remove("bill/billtemplatetype");
                    foreach (var group in importGroups)
                    {
                        StartImport(group.Key, group.ToList(), vm);
                    }
                });
            });
        }

        private void StartImport(int type, List<ImportFileViewModel> importFiles, ImportProgressViewModel progressVm)
        {
            try
            {
                // A single-file group writes the field directly, so no change notification is
                // raised for that state. Only ImportStateTypes.开始导入 is what CancelCommandExecute
                // tests for.
                if (importFiles.Count == 1)
                {
                    this.importState = ImportStateTypes.单一开始导入;
                }
                else
                {
                    this.ImportState = ImportStateTypes.开始导入;
                }
                AllowCloseWindow = false;
                if (importFiles.Count == 0)
                {
                    ImportState = ImportStateTypes.完成导入;
                    AllowCloseWindow = true;
                    ToolDialog.ShowInfo("没有可以导入的文件");
                    return;
                }

                // Converts the group key back to the enum by parsing its numeric string, which
                // yields the member with that value.
                TemplateTypes tempType = (TemplateTypes)Enum.Parse(typeof(TemplateTypes), type.ToString());
                importHandler = ImportHandlerFactory.GetImportHandler(TaskId, tempType);
                // All groups of one import share the cancellation source created when the import
                // starts, so a cancel from an earlier group carries over.
                if (cancellationTokenSource == null)
                {
                    cancellationTokenSource = new CancellationTokenSource();
                }
                foreach (var file in importFiles)
                {
                    if (cancellationTokenSource.IsCancellationRequested)
                    {
                        break;
                    }

                    // Shows the file as in progress before it is handled, then the count of
                    // finished files after it. index continues across groups, so the totals span
                    // the whole run.
                    progressVm.Index = index + 1;
                    StartImportHandler(file);
                    Interlocked.Increment(ref index);

                    // Percentage of the whole run, with a floor of 15. For example, 1 of 20 files
                    // gives 5, which is shown as 15; 8 of 20 gives 40.
                    var data = Math.Round(index * 1.0 / totalCount * 100.0, 0);
                    progressVm.ProgressValue = data > 15 ? data : 15;
                    progressVm.Index = index;
                    // Releases the shared reader once every entry from this file path has finished
                    // or failed.
                    DisposeFileReader(file);
                }

                // dataType now holds the template type of the last file handled, which is this
                // group's type. Account-type groups run post-import handling, and change the
                // progress flags only when the run contains one group.
                if (dataType == TemplateTypes.手机资料模板 || dataType == TemplateTypes.开户信息模板)
                {
                    if (!hasTwoKindData)
                    {
                        progressVm.IsImporting = false;
                        progressVm.IsHandling = true;
                        progressVm.Message = "正在智能清洗中";
                    }
                    ImportState state = HandleAfterImportCompleted(importFiles);
                    if (!hasTwoKindData)
                    {
                        progressVm.IsImporting = false;
                        progressVm.IsHandling = false;
                        progressVm.IsCompleted = true;
                    }
                }
                else if (dataType == TemplateTypes.银行流水模板||dataType == TemplateTypes.话单清单模板)
                {
                    // Bank-statement and call-record groups always run post-import handling and
                    // pass the repeated-bill list to the progress window. Only bank statements
                    // offer the same-bill view.
                    progressVm.IsImporting = false;
                    progressVm.IsHandling = true;
                    progressVm.Message = "正在智能清洗中";
                    ImportState state = HandleAfterImportCompleted(importFiles);
                    progressVm.SameBillRepeatList = state.SameBillRepeatList;
                    progressVm.IsImporting = false;
                    progressVm.IsHandling = false;
                    progressVm.IsCompleted = true;
                    if (TemplateTypes.银行流水模板==dataType)
                    {
                        progressVm.IsShowSameBill = true;
                    }
                }
                else
                {
                    // Other types have no post-import step; the two-second pause only keeps the
                    // "handling" state visible.
                    progressVm.IsImporting = false;
                    progressVm.IsHandling = true;
                    // 防止动画太快, 导致看不清（截图）
                    Thread.Sleep(2000);
                    progressVm.IsHandling = false;
                    progressVm.IsCompleted = true;
                }

                ImportState = ImportStateTypes.完成导入;
                //是否有错误值
                if (importFiles.Any(a => a.HasInValidData))
                {
                    // The flag is only ever set to true here, so once raised it stays raised
                    // across later imports until the file list is emptied by deletion.
                    HasInvalidData = true;
                }

                IsBusy = false;
                AllowCloseWindow = true;
            }
            catch(Exception ex)
            {
                IsBusy = false;
                AllowCloseWindow = true;
                ExceptionHelper.Show(ex);
            }
        }

        private ImportState HandleAfterImportCompleted(IEnumerable<ImportFileViewModel> files, Dictionary<int, List<string>> dicBillTemplateType = null)
        {
            // Only files that reached the completed state are sent; rows that failed or were
            // cancelled are left out. The returned target names are appended to TargetList.
            // Repeats are grouped by import number and added only for numbers not yet present.
            var importNos = files.Where(a => a.FileState == FileStateTypes.导入完成).ToList().Select(a => a.ImportNo)?.ToList();
            var state = ServiceProxy.ImportDataServiceProxy.Instance.HandleAfterImportCompleted(importNos);
            if (state.ListName != null)
            {
                TargetList.AddRange(state.ListName);
            }
            if (state.RepeatList != null)
            {
                var repeatData = state.RepeatList?.GroupBy(a => a.ImportNo);
                foreach (var repeat in repeatData)
                {
                    if (!RepeatData.ContainsKey(repeat.Key))
                    {
                        RepeatData.Add(repeat.Key, repeat.ToList());
                    }
                }
            }
            return state;
            
        }

        /// <summary>
        /// 处理Excel中的数据
        /// </summary>
        /// <param name="file">Import file.</param>
        private void StartImportHandler(ImportFileViewModel file)
        {
            // Each file or sheet gets its own import number. Every batch, the commit, the rollback
            // and the import record all use it.
            var importNo = Guid.NewGuid().ToString();
             
            StringBuilder msgBuilder = new StringBuilder();
            msgBuilder.AppendLine($"{DateTime.Now}----文件【{file.FilePath}.{file.Sheet}】开始导入");
            dataType = (TemplateTypes)file.Template.TemplateType;
            try
            {
                
                file.FileState = FileStateTypes.正在导入;
                file.Message = "正在读取数据行";
                msgBuilder.AppendLine($"{DateTime.Now}----{file.Message}");
                var msg = msgBuilder.ToString();
                // Convert may append notes about rejected rows to msgBuilder. The length check
                // below relies on msg being captured just before the call.
                var datas = importHandler.Convert(file, importNo,ref msgBuilder);
                // A longer builder after Convert means rows were rejected, so the full text,
                // including those notes, becomes the file's invalid-data message.
                if (msg.Length<msgBuilder.ToString().Length)
                {
                    file.HasInValidData = true;
                    file.InValidDataMessage=msgBuilder.ToString();
                }
                else
                {
                    file.InValidDataMessage = msg;
                }
                file.Message = $"有效行数{datas.Count}";
                msgBuilder.AppendLine($"{DateTime.Now}----{file.Message}");

                // Number of batches, rounded up. If ImportInterval were 1000, 2500 valid rows
                // would give Ceiling(2.5) = 3 batches of 1000, 1000 and 500; 0 valid rows give 0
                // batches.
                var importTimes = (int)System.Math.Ceiling(datas.Count * 1.0 / SystemConfig.ImportInterval);
                for (int i = 0; i < importTimes; i++)
                {
                    // Cancellation is checked before each batch. The exception thrown here is
                    // caught below, which rolls back everything already sent under this import
                    // number.
                    if (cancellationTokenSource.IsCancellationRequested)
                    {
                        throw new Exception("执行了取消操作");
                    }
                    var vals = datas.Skip(i * SystemConfig.ImportInterval).Take(SystemConfig.ImportInterval).ToList();
                    importHandler.Import(importNo, vals);
                    // The percentage is taken before the batch counts as done. With 3 batches it
                    // shows 0%, 33% and 67%, and 100% is set after the loop.
                    file.Message = $"当前导入进度{(i * 1.0 / importTimes).ToString("p0")}";
                    msgBuilder.AppendLine($"{DateTime.Now}----{file.Message}");
                }

                // With no batches nothing is committed, and the counts come from a default
                // ImportState.
                var state = new ImportState();
                if (importTimes > 0)
                {
                    state = importHandler.Commit(importNo);
                    if (state.RepeatList != null)
                    {
                        // Add would throw on a repeated key, but each import number is a fresh
                        // GUID.
                        RepeatData.Add(importNo, state.RepeatList);
                    }
                    if (state.ListName != null)
                    {
                        TargetList.AddRange(state.ListName);
                    }
                }
                file.Message = $"当前导入进度{(1).ToString("p0")}";
                file.ImportNo = importNo;
                file.ValidCount = datas.Count;
                file.InsertCount = state.InsertCount;
                file.RepeatCount = state.RepeatCount;
                var importSummary = $"总共{file.TotalCount}行，校验通过{datas.Count}行，实际导入{state.InsertCount}行，重复{state.RepeatCount}行";
                file.Message = $"总共{file.TotalCount}行，校验通过{datas.Count}行，实际导入{state.InsertCount}行，重复数据";
                msgBuilder.AppendLine($"{DateTime.Now}----{importSummary}");

                // Set on every completed file so that the import summary appears in the
                // invalid-data report even when no rows were rejected.
                file.HasInValidData = true;
                file.InValidDataMessage =  $"{file.InValidDataMessage?.TrimEnd()}\r\n{importSummary}\r\n";
                file.FileState = FileStateTypes.导入完成;
                file.IsEdit = false;
                // The import record is written only when rows were actually inserted.
                AddImprotLog(file, importNo);

            }
            catch(Exception ex)
            {
                // Any failure, including cancellation, marks the file as failed and asks the
                // service to roll back this import number. The log is written in every case.
                file.Message = ex.Message;
                file.FileState = FileStateTypes.导入出错;
                msgBuilder.AppendLine(ex.Message);

                ServiceProxy.ImportDataServiceProxy.Instance.ImportRollback(importNo);
            }
            finally
            {
                LoggerHelper.LogLocalInfo(msgBuilder.ToString());
            }
        }
        /// <summary>
        /// 添加导入日志
        /// </summary>
        /// <param name="file"></param>
        /// <param name="importNo"></param>
        private void AddImprotLog(ImportFileViewModel file,string importNo)
        {
            //添加导入记录
            if (file.InsertCount > 0)
            {
                // Failures here are shown and logged but do not undo the import that has just been
                // committed.
                try
                {
                    int fileType = (int)dataType;
                    // Bank statements and call records are recorded with file types 2 and 1; every
                    // other type uses its enum value.
                    switch (dataType)
                    {
                        case TemplateTypes.银行流水模板:
                            fileType= 2;
                            break;
                        case TemplateTypes.话单清单模板:
                            fileType= 1;
                            break;
                    }
                    ImportFileRecordDto importFile = new ImportFileRecordDto
                    {
                        TaskId = TaskId,
                        Importer = "",
                        ImportDate = DateTime.Now,
                        FileType = fileType,
                        FilePath = file.FilePath,
                        FileName = file.FileName,
                        SheetName = file.Sheet,
                        ImportNo = importNo
                    };
                    var impfilerecord= ServiceProxy.ImportDataServiceProxy.Instance;
                    impfilerecord.AddImportFileRecord(TaskId,new List<ImportFileRecordDto> { importFile });
                }
                catch(Exception ex)
                {
                    LoggerHelper.ShowLocalError(ex, "添加导入记录出错");
                }
            }
        }

        #endregion

        #region 文件处理命令事件

        /// <summary>
        /// 文件的查看 调整模板
        /// </summary>
        /// <param name="obj"></param>
        private void FilePreviewCommandExecute(object obj)
        {
            // Entries without a template type go to the type chooser. Others open the mapping
            // preview with the default template of their own type, reusing DefaultMapTemplate only
            // when its type matches. The recognised count is recalculated after the popup call
            // returns.
            var importFileVm = obj as ImportFileViewModel;
            if (importFileVm == null)
            {
                return;
            }
            if (importFileVm.TemplateType < 0)
            {
                SetTemplateCommandExecute(importFileVm);
            }
            else
            {
                TemplateTypes type = (TemplateTypes)Enum.Parse(typeof(TemplateTypes), importFileVm.TemplateType.ToString());
                // DefaultMapTemplate may hold the account-side default after InitParm, so the type
                // is compared before it is reused.
                var defaultMapTemplate = DefaultMapTemplate.TemplateType == (int)type ? DefaultMapTemplate : ImportHelper.GetDefaultMap(type);
                RefreshTableHeaders(defaultMapTemplate);
                if (importFileVm.Template == null)
                {
                    importFileVm.TemplateName = $"{DateTime.Now}数据导入";
                }

                Dictionary<string, object> dic = new Dictionary<string, object>();
                dic.Add("TemplateType", type);
                dic.Add("DefaultMapTemplate", defaultMapTemplate);
                dic.Add("File", importFileVm);
                PopupWindow("FilePreviewViewModel", "调整模板", null, null, null, dic);
            }
            SucessFilesCount = Files.Where(a => a.FileMatchState == FileMatchState.识别成功).Count();
        }
        /// <summary>
        /// 移除不导入的文件
        /// </summary>
        /// <param name="obj"></param>
        private void FileDeleteCommandExecute(object obj)
        {
            // After a confirmed removal both counters are recomputed from Files rather than
            // decremented. The invalid-data flag is reset only when the list becomes empty.
            var importFileVm = obj as ImportFileViewModel;
            if (importFileVm == null)
            {
                return;
            }
            if (ToolDialog.ShowConfirm("确定要删除文件？"))
            {
                Files.Remove(importFileVm);
                if (files.Count == 0)
                {
                    HasInvalidData = false;
                }

                SucessFilesCount = Files.Where(a => a.FileMatchState == FileMatchState.识别成功).Count();
                TotalFilesCount = Files.Count();
            }
        }
        /// <summary>
        /// 文件选择
        /// </summary>
        /// <param name="obj"></param>
        private void SelecteFileCommandExecute(object obj)
        {
            // Resets the import state, lets the user pick files and folders, and expands folders
            // into matching files. Paths already listed are dropped before the rest are read in
            // the background.
            ImportState = ImportStateTypes.未开始导入;
            HOpenDialog.Filter = FileFilter;
            var dlg = new HOpenDialog();
            string title = string.Empty;
            switch(dataType)
            {
                case TemplateTypes.银行流水模板:
                    title = "选择银行流水文件及文件夹";
                    break;
                case TemplateTypes.开户信息模板:
                    title = "选择开户信息文件及文件夹";
                    break;
                case TemplateTypes.微信流水模板:
                    title = "选择微信流水文件及文件夹";
                    break;
                case TemplateTypes.支付宝流水模板:
                    title = "选择支付宝流水文件及文件夹";
                    break;
                case TemplateTypes.话单清单模板:
                    title = "选择话单清单文件及文件夹";
                    break;
                case TemplateTypes.人员模板:
                    title = "选择人员信息文件及文件夹";
                    break;

            }
            var result = dlg.ShowDialog(Windowbase.Current, title);
            if (result == true)
            {
                IsBusy = true;
                BusyContent = "正在自动识别文件，请耐心等待！";
                var dirs = dlg.DirectoryNames;
                // Folder scanning runs on a task, but Wait blocks the calling thread until it
                // finishes, so this method still returns only after the scan.
                var task = Task<List<string>>.Factory.StartNew(() =>
                {
                    return FileHelper.GetDirectoryFiles(dirs, HOpenDialog.Filter);
                });
                task.Wait();
                // Union removes paths that were both picked directly and found by scanning a
                // folder.
                var files = dlg.FileNames.Union(task.Result).ToList();

                if (files.Count() == 0)
                {
                    HasInvalidData = false;
                }
                // Comparison is on the full path, so the same file is never listed twice. Removing
                // from the local list while enumerating Files is allowed because Files itself is
                // not changed.
                foreach (var file in Files)
                {
                    if (files.Contains(file.FilePath))
                    {
                        files.Remove(file.FilePath);
                    }
                }

                // Called even when the list is empty; the background task then only clears IsBusy
                // and re-checks CanImport.
                AddFiles_BackgroundWorkerDoWork(files);
            }
        }
        #endregion

        #region 导入面板命令

        /// <summary>
        /// 关闭导入窗口
        /// </summary>
        /// <param name="obj"></param>
        private void CompleteCommandExecute(object obj)
        {
            Windowbase.Close();
        }
        /// <summary>
        /// 取消导入
        /// </summary>
        /// <param name="obj"></param>
        private void CancelCommandExecute(object obj)
        {
            // Cancels the running import only when the state is ImportStateTypes.开始导入; in any
            // other state the window is closed. Either way the state then returns to "not
            // started".
            if (ToolDialog.ShowConfirm("确定要取消数据导入吗？"))
            {
                if (ImportState == ImportStateTypes.开始导入)
                {
                    ImportState = ImportStateTypes.取消导入;
                    BusyContent = "正在取消操作";
                    if (cancellationTokenSource != null)
                    {
                        cancellationTokenSource.Cancel();
                    }
                }
                else
                {
                    Windowbase.Close();
                }
                ImportState = ImportStateTypes.未开始导入;
            }
        }
        #endregion
        #region 数据查询面板命令
        /// <summary>
        /// 查看重复数据
        /// </summary>
        /// <param name="obj"></param>
        private void ViewRepeatDetailCommandExecute(object obj)
        {
            // Shows the repeated rows stored for the file's import number in a viewer chosen by
            // template type. Types without a case show nothing, and errors are logged.
            if (obj == null)
            {
                return;
            }
            ImportFileViewModel importFileVm = obj as ImportFileViewModel;
            try
            {
                List<ImportBase> repeatList;
                if (!RepeatData.ContainsKey(importFileVm.ImportNo))
                {
                    repeatList= new List<ImportBase>();
                }
                else
                {
                    repeatList = RepeatData[importFileVm.ImportNo];
                }
                switch (importFileVm.TemplateType)
                {
                    case (int)TemplateTypes.银行流水模板:
                        PopupWindow("BankRepeatViewModel", "银行重复交易流水详情", null, null, null, repeatList);
                        break;
                    case (int)TemplateTypes.微信流水模板:
                        PopupWindow("WXRepeatViewModel", "微信重复交易流水详情", null, null, null, repeatList);
                        break;
                    case (int)TemplateTypes.支付宝流水模板:
                        PopupWindow("ZFBRepeatViewModel", "支付宝重复交易流水详情", null, null, null, repeatList);
                        break;
                    case (int)TemplateTypes.开户信息模板:
                        PopupWindow("OpenAccountRepeatViewModel", "银行开户重复数据详情", null, null, null, repeatList);
                        break;
                    case (int)TemplateTypes.微信财付通注册模板:
                        PopupWindow("WXRegRepeatViewModel", "财付通注册重复数据详情", null, null, null, repeatList);
                        break;
                    case (int)TemplateTypes.支付宝注册模板:
                        PopupWindow("ZFBRegRepeatViewModel", "支付宝注册重复数据详情", null, null, null, repeatList);
                        break;
                    case (int)TemplateTypes.邮政查询结果模板:
                        PopupWindow("LogisticsInfoRepeatViewModel", "邮政调查结果重复数据详情", null, null, null, repeatList);
                        break;
                    case (int)TemplateTypes.话单清单模板:
                        PopupWindow("MobileDataViewViewModel", "话单结果重复数据详情", null, null, null, repeatList);
                        break;
                    case (int)TemplateTypes.人员模板:
                        PopupWindow("PersonDataViewModel", "人员结果重复数据详情", null, null, null, repeatList);
                        break;
                    case (int)TemplateTypes.特服号模板:
                        PopupWindow("TeFuHaoDataViewModel", "特服号重复数据详情", null, null, null, repeatList);
                        break;
                    case (int)TemplateTypes.手机资料模板:
                        PopupWindow("PhoneUserInfoRepeatViewModel", "手机用户资料重复数据详情", null, null, null, repeatList);
                        break;
                    case (int)TemplateTypes.基站码模板:
                        PopupWindow("JzmRepeatViewModel", "基站码重复数据详情", null, null, null, repeatList);
                        break;
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.ShowLocalError(ex);
            }
        }

        /// <summary>
        /// Joins the invalid-data messages of every flagged file, which after an import include
        /// each file's summary, and opens the text in an editor.
        /// </summary>
        private void ViewInvalidMessageCommandExecute(object obj)
        {
            try
            {
                if (Files == null)
                {
                    return;
                }
                StringBuilder msgBuilder = new StringBuilder();
                foreach (var importFile in Files)
                {
                    if (importFile.HasInValidData)
                    {
                        msgBuilder.AppendLine(importFile.InValidDataMessage);
                    }
                }
                NotePadHelper.OpenNotePadWithText(msgBuilder.ToString());
            }
            catch (Exception ex)
            {
                LoggerHelper.ShowLocalError(ex);
            }
        }
        #endregion

        #region 公用命令

        private void OpenFilePathCommandExecute(object obj)
        {
            try
            {
                var importFile = obj as ImportFileViewModel;
                // Opens the folder part of the path, up to the last backslash. A path without a
                // backslash makes Substring throw, and that error is caught and shown.
                System.Diagnostics.Process.Start(importFile.FilePath.Substring(0, importFile.FilePath.LastIndexOf('\\')));
            }
            catch (Exception ex)
            {
                LoggerHelper.ShowLocalError(ex, "打开文件路径失败");
            }
        }

        /// <summary>
        /// 打开文件
        /// </summary>
        /// <param name="obj"></param>
        private void FileOpenCommandExecute(object obj)
        {
            // Opens the file with the program the system associates with it; failures are shown
            // with a message.
            var importFileVm = obj as ImportFileViewModel;
            if (importFileVm == null)
            {
                return;
            }
            
            try
            {
                System.Diagnostics.Process.Start(importFileVm.FilePath);
            }
            catch (Exception ex)
            {
                LoggerHelper.ShowLocalError(ex, "打开文件失败，请检查该文件能否能正常打开");
            }
        }
        /// <summary>
        /// 刷新模板
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void RefreshTemplateMap(object sender, MessageEventArgs args)
        {
            try
            {
                // IsBusy is cleared in finally, even when the message carries no template and the
                // method returns early.
                IsBusy = true;
                var newMap = args.Argument as MapTemplate;
                if(newMap==null)
                {
                    return;
                }
                // Replaces a template with the same Id, so an edited template is not kept twice.
                // It is added back only when its type matches the list's first template.
                var oldMap = MapTemplates.FirstOrDefault(T => T.Id == newMap.Id);
                if (oldMap != null)
                {
                    MapTemplates.Remove(oldMap);
                }
                if (newMap.TemplateType == MapTemplates.FirstOrDefault().TemplateType)
                {
                    MapTemplates.Add(newMap);
                }
                

                // Re-matching happens only when the current data type equals the template's type.
                // It then covers editable entries of that type or with no type yet.
                var needReMatchingFile = Files.Where(a => a.IsEdit&& dataType == (TemplateTypes)newMap.TemplateType && (a.TemplateType == newMap.TemplateType || a.TemplateType == -1)).ToList();
                foreach (var fileVm in needReMatchingFile)
                {
                    FileMapTemplate(fileVm, MapTemplates);
                }
                // An updated account-side template, the opening-account type for bank statements
                // or the phone-profile type for call records, also replaces its entry in
                // AccountMapTemplates and re-runs the account match.
                if((dataType == TemplateTypes.银行流水模板 && newMap.TemplateType == (int)TemplateTypes.开户信息模板)||
                    (dataType == TemplateTypes.话单清单模板 && newMap.TemplateType == (int)TemplateTypes.手机资料模板))
                {
                    var newAcMap = AccountMapTemplates.FirstOrDefault(T => T.Id == newMap.Id);
                    if(newAcMap!=null)
                    {
                        AccountMapTemplates.Remove(newAcMap);
                    }
                    AccountMapTemplates.Add(newMap);
                    var matchFiles = Files.Where(a => a.IsEdit &&( a.TemplateType == newMap.TemplateType || a.TemplateType == -1)).ToList();
                    MatchByAccountTemplateAgain(matchFiles);
                }
                // The grid is rebound on the UI thread so that the rows show their new match
                // state.
                ViewModelBase.InvokeOnUIThread(() =>
                {
                    if (GridView != null)
                    {
                        GridView.Rebind();
                    }
                });
            }
            catch(Exception ex)
            {
                LoggerHelper.ShowLocalError(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// 导入文件类型修改
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public void TemplateTypeChanged(object sender, MessageEventArgs args)
        {
            try
            {
                IsBusy = true;
                // Casting does not change which override runs, so this re-runs this class's
                // InitParm with the new arguments. That reloads templates and clears Files.
                base.ExtraData = args.Argument;
                (this as HViewModelBase).InitParm(null);
                ImportState = ImportStateTypes.未开始导入;
            }
            catch (Exception ex)
            {
                LoggerHelper.ShowLocalError(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }
        #endregion

        #region 银行账户匹配模板
        private void JudgeCanImport()
        {
            // Import is allowed only for 1 to MaxFilesCount recognised files. With the default of
            // 500, 0 or 501 recognised files disable it.
            if (SucessFilesCount == 0 || SucessFilesCount > MaxFilesCount)
            {
                CanImport = false;
            }
            else
            {
                CanImport = true;
            }
        }
        /// <summary>
        /// 导入完后，释放文件
        /// </summary>
        /// <param name="file"></param>
        private void DisposeFileReader(ImportFileViewModel file)
        {
            // Entries split from one file share a reader, so it is released only when every entry
            // with that path has completed or failed. Until then, other sheets of the file can
            // still be read.
            if(Files.Where(a=>a.FilePath==file.FilePath).All(a=>a.FileState==FileStateTypes.导入完成|| a.FileState==FileStateTypes.导入出错))
            {
                file.ComFileReader?.Dispose();
            }
        }
        /// <summary>
        /// 根据模板类型获取类型下所有的模板
        /// </summary>
        /// <param name="templateType"></param>
        /// <returns></returns>
        private List<MapTemplate> GetAllMapTemplateByTemplateType(TemplateTypes templateType)
        {
            // Converts every server template of the given type and appends the type's default
            // template last, so the list is never empty. DefaultMapTemplate is reset on each call.
            List<MapTemplate> MapTemplates = new List<MapTemplate>();
            var tempSessions = ServiceProxy.ImportTemplateServiceProxy.Instance.GetAllTemplates(templateType);

            if (tempSessions.Count > 0)
            {
                MapTemplate tempSession;
                foreach (var item in tempSessions)
                {
                    tempSession = ImportHelper.MapTemplateConverter(item);
                    MapTemplates.Add(tempSession);
                }
            }
            DefaultMapTemplate = ImportHelper.GetDefaultMap(templateType);
            MapTemplates.Add(DefaultMapTemplate);
            return MapTemplates;
        }

        /// <summary>
        /// 设置模版类型
        /// </summary>
        /// <param name="obj"></param>
        private void SetTemplateCommandExecute(object obj)
        {
            // Bank-statement, call-record and person imports first ask which template type the
            // file holds. Other types open the mapping preview directly with the current data type
            // and default template.
            ImportFileViewModel importFileVm;
            try
            {
                importFileVm = obj as ImportFileViewModel;
                if (importFileVm == null)
                {
                    return;
                }
                if (dataType == TemplateTypes.银行流水模板|| dataType == TemplateTypes.话单清单模板 || dataType == TemplateTypes.人员模板)
                {
                    PopupWindow("SetTemplateViewModel", "设置模板", null, null, o =>
                    {
                        var vm = o as SetTemplateViewModel;
                        // Confirming without a choice shows a prompt and keeps the chooser open.
                        vm.ConfirmCommand = new DelegateCommand(param =>
                        {
                            var type = vm.SelectedTemplateType;
                            if (string.IsNullOrEmpty(type))
                            {
                                ToolDialog.ShowConfirm("请选择一个模板");
                                return;
                            }
                            // Marking the header as rule-following lets FileMapTemplate treat the
                            // file as unrecognised rather than unmatched after a later re-match.
                            if (importFileVm.HeaderIndex != null)
                            {
                                importFileVm.HeaderIndex.IsRule = true;
                            }
                            importFileVm.FileState = FileStateTypes.未识别;
                            importFileVm.FileMatchState = FileMatchState.未识别;
                            TemplateTypes tempType = (TemplateTypes)Enum.Parse(typeof(TemplateTypes), type);
                            // The default template of the chosen type is reused only when
                            // DefaultMapTemplate already has that type; otherwise it is fetched
                            // again.
                            var defaultMapTemplate = DefaultMapTemplate.TemplateType == (int)tempType ? DefaultMapTemplate : ImportHelper.GetDefaultMap(tempType);
                            RefreshTableHeaders(defaultMapTemplate);
                            importFileVm.TemplateName = $"{DateTime.Now}数据导入";
                            Dictionary<string, object> dic = new Dictionary<string, object>();
                            dic.Add("TemplateType", tempType);
                            dic.Add("DefaultMapTemplate", defaultMapTemplate);
                            dic.Add("File", importFileVm);
                            PopupWindow("FilePreviewViewModel", "调整模板", null, null, null, dic);
                            // The chooser closes only after the preview popup call has returned.
                            o.Windowbase.Close();
                        });
                    }, dataType);
                }
                else
                {
                    Dictionary<string, object> dic = new Dictionary<string, object>();
                    dic.Add("TemplateType", dataType);
                    dic.Add("DefaultMapTemplate", DefaultMapTemplate);
                    dic.Add("File", importFileVm);
                    PopupWindow("FilePreviewViewModel", "调整模板", null, null, null, dic);
                }
              
                // Recounted because the popups may have changed which files are recognised.
                SucessFilesCount = Files.Where(a => a.FileMatchState == FileMatchState.识别成功).Count();
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex);
            }
        }
        #endregion

        /// <summary>
        /// 获取Datagrid加载command
        /// </summary>
        /// <param name="obj"></param>
        private void GridViewLoadCommandExecute(object obj)
        {
            // Keeps the grid so that template refreshes can rebind it.
            GridView = obj as HGridView;
        }

        private void RefreshTableHeaders(MapTemplate defaultMap)
        {
            // Entry "0" is a placeholder for "no mapping selected". The default template's headers
            // follow it in map order.
            TableHeaders.Clear();
            TableHeaders.Add(new TableHeader() { key = "0", DisplayName = "请选择映射", IsMust = false });
            foreach (var map in defaultMap.Maps)
            {
                TableHeaders.Add(map.Header);
            }
        }

        #region CSV分隔符
        /// <summary>
        /// 获取分隔符
        /// </summary>
        private void GetSeparators()
        {
            // A setting value holds separators wrapped in braces. For example, "{,}{\t}" splits on
            // '}' into "{,", "{\t" and an empty part. Stripping '{' leaves "," and "\t", the
            // escape becomes a real tab, and the empty part is dropped.
            var sysSetting = ServiceProxy.ImportDataServiceProxy.Instance.GetSetting("CSVSeparator");
            if (sysSetting != null && !string.IsNullOrEmpty(sysSetting.Value))
            {
                List<string> separatorList = new List<string>();
                string[] arr = sysSetting.Value.Split('}');
                foreach (var item in arr)
                {
                    var str = item.TrimStart().Replace("{", "");
                    if (str.Contains(@"\"))
                    {
                        str = System.Text.RegularExpressions.Regex.Unescape(str);
                    }
                    if (str != "")
                    {
                        separatorList.Add(str);
                    }
                }
                if (separatorList.Count > 0)
                {
                    // The reader's separators are replaced only when at least one separator was
                    // parsed. A missing or empty setting leaves the current ones.
                    CSVReader.CSVSeparator = separatorList.ToArray();
                }
            }

            // The TXT separators follow the same format and rules as the CSV ones.
            var sysSettingTxt = ServiceProxy.ImportDataServiceProxy.Instance.GetSetting("TXTSeparator");
            if (sysSettingTxt != null && !string.IsNullOrEmpty(sysSettingTxt.Value))
            {
                List<string> separatorList = new List<string>();
                string[] arr = sysSettingTxt.Value.Split('}');
                foreach (var item in arr)
                {
                    var str = item.TrimStart().Replace("{", "");
                    if (str.Contains(@"\"))
                    {
                        str = System.Text.RegularExpressions.Regex.Unescape(str);
                    }
                    if (str != "")
                    {
                        separatorList.Add(str);
                    }
                }
                if (separatorList.Count > 0)
                {
                    CSVReader.TXTSeparator = separatorList.ToArray();
                }
            }
        }
        /// <summary>
        /// html文件转为Datatable
        /// </summary>
        /// <param name="file">html文件路径</param>
        /// <returns></returns>
        private DataTable HtmlFileRead(string file)
        {
            // Builds a table whose first column is a row index, then merges in the rows parsed
            // according to the file's extension. Errors are logged and null is returned.
            try
            {
                var fileName = System.IO.Path.GetFileName(file);
                var dirName = System.IO.Path.GetDirectoryName(file);
                DataTable dt = new DataTable();
                // Merge adds the parsed table's columns next to this index column.
                dt.Columns.Add(new DataColumn("序号") { DefaultValue = 0 });

                // Only ".html", ".dat", ".xls" and ".htm" are parsed. Other extensions return a
                // table with no rows, which CreateFileFromHTML treats as not handled.
                if (System.IO.Path.GetExtension(fileName).ToLower() == ".html")
                {

                    dt.Merge(HtmlToExcelHelper.GetBillFlowDataTable(file));
                }
                else if (System.IO.Path.GetExtension(fileName).ToLower() == ".dat")
                {
                    dt.Merge(ABCbatTocsvHelper.GetFlowDataTable(file));
                }
                else if (System.IO.Path.GetExtension(fileName).ToLower() == ".xls")
                {
                    dt.Merge(HtmlToExcelHelper.GetExcelCsv(file));
                }
                else if (System.IO.Path.GetExtension(fileName).ToLower() == ".htm")
                {
                    // The .htm parser returns two lists: the bank list is used for bank
                    // statements, the other for opening-account data, each only when non-empty.
                    var bankflow = new List<string>();
                    var BankFlowzfb = new List<string>();
                    bankflow = HtmlToExcelHelper.GetFlowCsv(file, out BankFlowzfb);
                    if (bankflow.Count > 0 && dataType == TemplateTypes.银行流水模板)
                    {
                        dt.Merge(DataListToDataTable(bankflow));
                    }
                    else if (BankFlowzfb.Count > 0 && dataType == TemplateTypes.开户信息模板)
                    {
                        dt.Merge(DataListToDataTable(BankFlowzfb));
                    }
                }

                // Renumbers the index column 0, 1, 2, … after the merge, overwriting the default
                // value 0.
                for (var i = 0; i < dt.Rows.Count; i++)
                {
                    dt.Rows[i][0] = i;
                }
                return dt;

            }
            catch (Exception ex)
            {
                ExceptionHelper.CatchAndLog(ex);
                return null;
            }
        }

        /// <summary>
        /// 文本行列表转为datatable
        /// </summary>
        /// <param name="datalist"></param>
        /// <returns></returns>
        private DataTable DataListToDataTable(List<string> datalist)
        {
            // The first line gives the column names; each later line becomes one row split on
            // commas, with no quote handling. A line with more fields than columns makes Rows.Add
            // throw. Callers pass only non-empty lists.
            DataTable dataTable = new DataTable();
            var headerList = datalist[0].Split(',').ToList();
            foreach (var header in headerList)
            {
                dataTable.Columns.Add(header, System.Type.GetType("System.String"));
            }
            for (int i = 1; i < datalist.Count; i++)
            {
                // A string array is passed as the object array of values, one cell per field.
                dataTable.Rows.Add(datalist[i].Split(','));
            }
            return dataTable;
        }


        #endregion

        #region 资源释放

        /// <summary>
        /// Unsubscribes from template updates, disposes every listed file, cancels any running work
        /// and clears shared static state. The shared state includes the header lists and the
        /// cached bill template types.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            MessageEventBus.Instance.UnSubscribe(MessageTokens.UpdateDataTemplate, RefreshTemplateMap);
            TableHeaders.Clear();
            foreach (var file in Files)
            {
                file.Dispose();
            }
            Files.Clear();
            if (cancellationTokenSource != null)
            {
                cancellationTokenSource.Cancel();
            }
            // Clears the header maps kept by the mapping combo box behaviour, which outlive this
            // instance.
            TableMapComboBoxBehavior.ClearHeaderMaps();
            DataCache.Remove("bill/billtemplatetype");
            GC.Collect();
        }
        #endregion

        #region 模板上传
        /// <summary>
        /// A download manager is shared per data type; DownloadInit obtains it and wires this
        /// instance's callbacks.
        /// </summary>
        private TemplateDownloadManager _TemplateManager;
        /// <summary>
        /// 模板下载管理类
        /// </summary>
        public TemplateDownloadManager TemplateManager
        {
            get
            {
                return this._TemplateManager;
            }
            set
            {
                this._TemplateManager = value;
                this.OnPropertyChanged("TemplateManager");
            }
        }

        /// <summary>
        /// Mirrors the manager's status as text for display; TemplateDownloadStatueChanged updates
        /// it.
        /// </summary>
        private string _TemplateImportStatueForShow;
        /// <summary>
        /// 模板下载状态 用于显示
        /// </summary>
        public string TemplateImportStatueForShow
        {
            get
            {
                return this._TemplateImportStatueForShow;
            }
            set
            {
                this._TemplateImportStatueForShow = value;
                this.OnPropertyChanged("TemplateImportStatueForShow");
            }
        }

        /// <summary>
        /// 模板管理按钮
        /// </summary>
        public DelegateCommand TemplatebtnCommand { get; private set; }
        /// <summary>
        /// 提交模板
        /// </summary>
        public DelegateCommand SubmitTemplateCommand { get; private set; }

        /// <summary>
        /// Opens the upload window with the local file path and the current data type in the query
        /// string. Start, finish and failure callbacks update the matching rows and show messages.
        /// </summary>
        private void SubmitTemplateCommandExecute(object obj)
        {
            var model = obj as ImportFileViewModel;
            if (model == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(model.FilePath))
            {
                return;
            }

            NavigationService.OpenWindow<RsToolWindow>(new Uri("tortavio://TemplateUploadViewModel?localfilepath=" + model.FilePath + "&datatype=" + dataType.ToString()), viewModel =>
            {
                (viewModel as TemplateUploadViewModel).StartUploadAct += UploadStart;
                (viewModel as TemplateUploadViewModel).FinishAct += UploadFinish;
                (viewModel as TemplateUploadViewModel).ShowFailAct += UploaFail;
            });
        }

        /// <summary>
        /// The action depends on the manager's current status.
        /// </summary>
        public void TemplatebtnCommandExecute(object obj)
        {
            if (TemplateManager != null)
            {
                switch (TemplateManager.TemplateImportStatue)
                {
                    //检查成功
                    case TemplateImportForShow.CheckForUpdateComplete:
                        // A finished check only prompts for login when there is no user or access
                        // token; otherwise nothing happens.
                        var user = SystemContext.User;
                        if (user == null || string.IsNullOrWhiteSpace(user.AccessToken))
                        {
                            SystemContext.MainViewModel?.NavigationService.OpenWindow<RsMessageWindow>(new Uri("tortavio://UserLoginViewModel"));
                            break;
                        }
                        break;
                    //需要下载
                    case TemplateImportForShow.NeedDownload:
                        //开始更新
                        if (TemplateManager != null && TemplateManager.NeedDownloadNum == 0)
                        {
                            break;
                        }
                        // Starts the update only when there is something to download.
                        if (TemplateManager != null)
                        {
                            TemplateManager.StartUpdateCommand?.Execute(null);
                        }
                        break;
                    //IDLE状态
                    case TemplateImportForShow.未开始:
                        // An idle manager is wired up and initialised again.
                        this.DownloadInit();
                        break;
                    //暂不需要下载
                    case TemplateImportForShow.NotNeedDownload:
                        // With nothing to download, the templates are reloaded and the listed
                        // files re-matched.
                        this.ReMapTemplate();
                        break;
                    //下载失败
                    case TemplateImportForShow.下载失败:
                        // Retries only the templates that failed.
                        this.TemplateManager.ReDownloadFailTemplates();
                        break;
                    //模板正在下载
                    case TemplateImportForShow.下载中:
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// 模板开始上传
        /// </summary>
        /// <param name="value"></param>
        private void UploadStart(string value)
        {
            if (Files == null)
            {
                return;
            }
            // Disables submission for every entry from the uploaded file path, including all its
            // sheets, while the upload runs.
            foreach (var item in Files.Where(t => t.FilePath == value))
            {
                item.IsEnableSubmitTemplate = false;
            }
        }
        /// <summary>
        /// 模板上传完成
        /// </summary>
        /// <param name="value"></param>
        private void UploadFinish(string value)
        {
            // The message is shown on the UI thread because upload callbacks may arrive from
            // another thread.
            InvokeOnUIThread(() =>
            {
                ToolDialog.ShowInfo(value);
            });
        }
        /// <summary>
        /// 模板上传失败
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="value"></param>
        private void UploaFail(string filePath, string value)
        {
            // Re-enables submission for every entry of the failed path, then shows the reason on
            // the UI thread.
            if (!string.IsNullOrEmpty(filePath) && Files != null)
            {
                Files.Where(t => t.FilePath == filePath).ToList().ForEach(item =>
                {
                    item.IsShowSubmitTemplate = true;
                    item.IsEnableSubmitTemplate = true;
                });
            }
            ViewModelBase.InvokeOnUIThread(() => { ToolDialog.ShowInfo(value); });
        }


        /// <summary>
        /// 模板下载状态改变实现UI界面上的显示
        /// </summary>
        private void TemplateDownloadStatueChanged()
        {
            // Null when no manager is set.
            TemplateImportStatueForShow = this.TemplateManager?.TemplateImportStatue.ToString();
        }

        /// <summary>
        /// 模板下载全部完成
        /// </summary>
        /// <param name="value"></param>
        private void DownloadAllFinish(object value)
        {
            // Shows the completion notice on the UI thread.
            InvokeOnUIThread(() =>
            {
                ToolDialog.ShowInfo("更新完成");
            });
        }

        /// <summary>
        /// 下载失败
        /// </summary>
        /// <param name="value"></param>
        private void DownloadFail(string value)
        {
            // Retries the failed templates only when the user confirms the prompt.
            InvokeOnUIThread(() =>
            {
                if (ToolDialog.ShowConfirm(value))
                {
                    TemplateManager?.ReDownloadFailTemplates();
                }
            });
        }

        /// <summary>
        /// 刷新会话加载文件模板
        /// </summary>
        private void ReMapTemplate()
        {
            // Templates are fetched on a background task. The list is replaced and files are
            // re-matched on the UI thread, because Files and the grid are bound there.
            IsBusy = true;
            Task.Run(() =>
            {
                try
                {
                    List<MapTemplate> maps = new List<MapTemplate>();
                    // Loads the templates for the current data type and appends its default
                    // template, as GetAllMapTemplateByTemplateType does, but without changing
                    // DefaultMapTemplate.
                    var tempSessions = ServiceProxy.ImportTemplateServiceProxy.Instance.GetAllTemplates(dataType);

                    if (tempSessions.Count > 0)
                    {
                        MapTemplate tempSession;
                        foreach (var item in tempSessions)
                        {
                            tempSession = ImportHelper.MapTemplateConverter(item);
                            maps.Add(tempSession);
                        }
                    }
                    MapTemplate defaultTemplate = ImportHelper.GetDefaultMap(dataType);
                    maps.Add(defaultTemplate);
                    InvokeOnUIThread(() =>
                    {
                        MapTemplates = maps;
                        // Only editable entries are re-matched; entries already imported or
                        // unreadable keep their state.
                        var needReMatchingFile = Files.Where(a => a.IsEdit).ToList();
                        foreach (var fileVm in needReMatchingFile)
                        {
                            FileMapTemplate(fileVm, MapTemplates);
                        }
                        if(dataType == TemplateTypes.银行流水模板|| dataType == TemplateTypes.话单清单模板)
                        {
                            if (dataType == TemplateTypes.银行流水模板)
                            {
                                // Loading the account-side list also resets DefaultMapTemplate to
                                // that type's default.
                                AccountMapTemplates = GetAllMapTemplateByTemplateType(TemplateTypes.开户信息模板);
                            }
                            else if (dataType == TemplateTypes.话单清单模板)
                            {
                                AccountMapTemplates = GetAllMapTemplateByTemplateType(TemplateTypes.手机资料模板);
                            }

                            if (AccountMapTemplates != null)
                            {
                                // The list always holds at least its default template, so
                                // FirstOrDefault gives the account type here. Editable entries of
                                // that type or with no type are matched again.
                                var matchFiles = Files.Where(a => a.IsEdit && (a.TemplateType == AccountMapTemplates.FirstOrDefault().TemplateType || a.TemplateType == -1)).ToList();
                                MatchByAccountTemplateAgain(matchFiles);
                            }
                        }
                        if (GridView != null)
                        {
                            GridView.Rebind();
                        }
                    });
                }
                catch (Exception ex)
                {
                    // Errors of the application's own exception type show their message. Any other
                    // error is logged and shows a generic failure notice.
                    if (ex is Miverio.IA.Infrastructure.Core.Exceptions.MiverioException)
                    {
                        InvokeOnUIThread(() =>
                        {
                            ToolDialog.ShowInfo(ex.Message);
                        });
                    }
                    else
                    {
                        ExceptionHelper.CatchAndLog(ex);
                        InvokeOnUIThread(() =>
                        {
                            ToolDialog.ShowInfo("模板识别失败");
                        });
                    }
                }
                finally
                {
                    IsBusy = false;
                }
            });
        }

        /// <summary>
        /// 初始化下载管理类
        /// </summary>
        private void DownloadInit()
        {
            // Clearing the callback delegates first keeps handlers from earlier windows on the
            // shared manager from also firing for this one.
            TemplateManager = TemplateDownloadManager.GetOrCreateDownloadManager(dataType);
            if (TemplateManager != null)
            {
                TemplateManager.ShowFailAct = null;
                TemplateManager.ShowStatueChanged = null;
                TemplateManager.AllFinishAct = null;
            }
            // If no manager is returned, these lines throw because it is used without a check.
            TemplateManager.ShowFailAct += DownloadFail;
            TemplateManager.ShowStatueChanged += TemplateDownloadStatueChanged;
            TemplateManager.AllFinishAct += DownloadAllFinish;

            // !!!放在显示完成确定按钮之后，防止用户在弹出的提示未关闭前去点击“模板管理”按钮
            TemplateManager.Init();
        }

        #endregion
    }
}
