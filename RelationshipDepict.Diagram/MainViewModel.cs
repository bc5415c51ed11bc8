/*
 * Runs the relationship-diagram page for one task. It loads a tab list of ChartItem diagrams from
 * RelationshipServiceProxy through background proxy calls and applies the results on the UI
 * thread. Toolbar commands for import, quick analysis, and adding, deleting, sorting or publishing
 * a diagram either open windows through NavigationService or call the selected chart's
 * RelationDiagramViewModel. No field stores the selection: SelectedItem is read from the
 * IsSelected flags, and Chart_SelectedChanged keeps at most one set. Messages from other windows
 * arrive on MessageEventBus tokens subscribed during construction and unsubscribed in Dispose.
 * Initialized reads TaskId, so InitParm has to supply it first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Miverio.IA.Client.Windows.Proxy;
using RelationshipDepict.Diagram;
using RelationshipDepict.Diagram.Object;
using RelationshipDepict.Interface;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Diagrams;
using Telerik.Windows.Controls.Diagrams.Extensions.ViewModels;
using RelationshipDepict.Dto;
using RelationshipDepict.Dto.Enum;
using Miverio.IA.Client.Controls.Attachment;
using Microsoft.Win32;
using RelationshipDepict.Import;
using Miverio.IA.Client.Common;

namespace RelationshipDepict.Diagram
{
    /// <summary>
    /// 图表分析viewModel
    /// </summary>
    [RegisterViewModelUrl(typeof(MainView), "analysis/diagram", false)]
    public class MainViewModel : HViewModelBase
    {
        /// <summary>
        /// Bound to the plain target-selection action; it sends the selected chart's object nodes
        /// to the selection window.
        /// </summary>
        public DelegateCommand SelectTargetCommand { get; set; }

        /// <summary>
        /// Set only from the "taskid" entry in InitParm. It is put into every service call and
        /// navigation URI here, and it stays null when that key is absent.
        /// </summary>
        public string TaskId { set; get; }

        public string TaskName { set; get; }

        /// <summary>
        /// Backing field for SearchContent; NavigateCallBack is the only writer in this class.
        /// </summary>
        private object searchContent;
        /// <summary>
        /// Raises change notification on every set, even when the value is unchanged.
        /// </summary>
        public object SearchContent
        {
            get => searchContent;
            set
            {
                searchContent = value;
                OnPropertyChanged("SearchContent");
            }
        }

        /// <summary>
        /// 关系图数据查看
        /// </summary>
        private object _customImportContent;
        /// <summary>
        /// Holds the custom panel view model that the navigation callback in Initialized delivers.
        /// </summary>
        public object CustomImportContent
        {
            get => _customImportContent;
            set
            {
                _customImportContent = value;
                OnPropertyChanged("CustomImportContent");
            }
        }

        /// <summary>
        /// Starts true, so the standard layout is assumed until the view changes it.
        /// </summary>
        private bool isStandardType = true;
        /// <summary>
        /// 当前布局器是否是标准布局
        /// </summary>
        public bool IsStandardType
        {
            get { return isStandardType; }
            set { isStandardType = value; OnPropertyChanged("IsStandardType"); }
        }

        /// <summary>
        /// 返回Command
        /// </summary>
        public ICommand GoBackCommand { get; set; }

        /// <summary>
        /// InitCommand runs first because it creates DiagramList. The import and analysis helpers
        /// that follow subscribe bus handlers that iterate that list. LocalIconResourceSolver is
        /// prepared last, once the commands exist.
        /// </summary>
        public MainViewModel()
        {
            SelectTargetCommand = new DelegateCommand(SelectTargetExecute);
            GoBackCommand = new DelegateCommand(GoBackCommandExecute);
            InitCommand();
            InitDataImportCommand();
            InitDataAnalysisCommand();
            LocalIconResourceSolver.InitLocalResource();
        }

        /// <summary>
        /// Back navigation is refused while any loaded diagram is still saving. After that,
        /// AppClosing may ask to save, and only its true result leaves the page. On leaving, the
        /// archive page is told to refresh for this TaskId.
        /// </summary>
        private void GoBackCommandExecute(object obj)
        {
            foreach (var item in DiagramList)
            {
                // Because of the null-conditional, a chart whose DiagramViewModel has not been
                // created yields null rather than false, so it never blocks leaving.
                if (item.DiagramViewModel?.IsSaveComplated == false)
                {
                    ToolDialog.ShowInfo("正在保存中，请稍后。");
                    return;
                }
            }
            //提示保存
            if (AppClosing(obj) == true)
            {
                // Home is navigated to before the refresh message is published, so the archive
                // page receives TaskId after the switch.
                SystemContext.GoBackHome();
                MessageEventBus.Instance.Publish(MessageTokens.RefreshurveyArchiveManage, this, new MessageEventArgs() { Argument = TaskId });
            }
        }

        /// <summary>
        /// Name and the task fields are set only when a dictionary is passed. ModelContainer is
        /// cleared in either case.
        /// </summary>
        public override void InitParm(Dictionary<string, object> param = null)
        {
            if (param != null)
            {
                Name = "关系图";
                if (param.ContainsKey("taskid"))
                {
                    // ToString on the stored value means a null entry under "taskid" throws here.
                    TaskId = param["taskid"].ToString();
                    // The static person-info handler has no instance to read TaskId from, so the
                    // id is also copied into SystemContext.
                    SystemContext.CurrentOpenedTaskId = TaskId;
                }

                if (param.ContainsKey("taskname"))
                {
                    TaskName = param["taskname"].ToString();
                }
            }
            // Clears the shared model container so objects from a previously opened task are not
            // reused; Dispose clears it again on exit.
            ModelContainer.Current.Clear();
        }

        /// <summary>
        /// 初始化动作
        /// </summary>
        public override void Initialized()
        {
            //注册系统关闭事件
            SystemContext.AppClosingEvent += AppClosing;
            // TargetObjectView is static, so it holds the target manager of the most recently
            // initialized page.
            TargetObjectView = new TargetObjectMangeViewModel(TaskId);

            // Deferred at Loaded priority so the chart list loads after the view's current layout
            // pass. IndexSequence is created before GetDiagramList because, when the task has no
            // charts, that path calls AddDiagramCommandExecute, which reads IndexSequence for the
            // default name.
            Application.Current.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, new Action(() =>
            {
                IndexSequence = new IndexSequence(TaskId);
                GetDiagramList();
            }));

            InitSearchPanel();

            // The custom import panel is created for this task, and its view model is shown
            // through CustomImportContent once navigation completes.
            NavigationService.Navigate(new Uri("tortavio://CustomPanelViewModel?taskId=" + TaskId), (HViewModelBase obj) => CustomImportContent = obj);
        }

        /// <summary>
        /// 系统关闭事件
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        bool? AppClosing(object arg)
        {
            // Returns true to allow closing and false to cancel. It collects the view models that
            // report IsNeedSave and asks one question for all of them. A null answer (dialog
            // dismissed) cancels. "不保存" (false) falls through to true without saving. "保存" saves
            // each one in turn. When nothing needs saving, no prompt is shown.
            if (DiagramList != null)
            {
                // Charts never opened have no DiagramViewModel and are skipped, so only diagrams
                // built in this session are considered.
                List<RelationDiagramViewModel> vms = DiagramList.Where(T => T.DiagramViewModel != null && T.DiagramViewModel.IsNeedSave()).Select(T => T.DiagramViewModel).ToList();
                if (vms.Count > 0)
                {
                    //提示保存
                    var result = TORTAVIOMessageBox.ConfirmMessage(TORTAVIOMessageBox.GetCurrentWindow(), "提示", "关系图表未保存，是否保存？", "保存", "不保存", null, EnLayoutDirectionTypes.LeftToRight);
                    if (result == null)
                    {
                        return false;
                    }
                    else if (result == true)
                    {
                        // The active diagram is added even if it reports no changes, and Distinct
                        // drops it when it is already listed. Example: chart A needs saving and
                        // chart B is active but clean, so vms becomes [A, B]; if A is also the
                        // active one, vms stays [A].
                        vms = vms.Union(DiagramList.Where(T => T.DiagramViewModel?.IsActive == true).Select(T => T.DiagramViewModel)).Distinct().ToList();

                        foreach (var vm in vms)
                        {
                            // Save returns an IAsyncResult, and WaitOne blocks the calling thread
                            // until that save finishes, so the saves run one after another. The
                            // first save that sets IsSaveError stops the loop and cancels closing;
                            // the remaining diagrams stay unsaved.
                            vm.Save().AsyncWaitHandle.WaitOne();
                            if (vm.IsSaveError)//保存中有错误，阻止关闭
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }


        /// <summary>
        /// For every open window whose view model is showing as a dialog, Topmost is switched on
        /// and then off. This raises the window above the others without leaving it pinned on top.
        /// </summary>
        private void Current_Activated(object sender, EventArgs e)
        {
            foreach (Window w in Application.Current.Windows)
            {
                // Windows whose DataContext is not an HViewModelBase are passed over.
                HViewModelBase model = w.DataContext as HViewModelBase;
                if (model != null && model.Windowbase.IsShowDialog)
                {
                    w.Topmost = true;
                    w.Topmost = false;
                }
            }
        }

        /// <summary>
        /// Does nothing when no chart is selected, because the node list comes from the selected
        /// diagram.
        /// </summary>
        private void SelectTargetExecute(object obj)
        {
            if (SelectedItem == null)
            {
                return;
            }
            // Only nodes whose Content is an ObjectViewModelBase are passed, so the selection
            // window receives the objects already drawn on the canvas.
            List<RelationshipNode> nodeList = SelectedItem.DiagramViewModel.DiagramSource.InternalItems.Where(T => T.Content is ObjectViewModelBase).ToList();
            // TaskName is appended to the URI exactly as stored.
            NavigationService.OpenWindow<RsToolWindow>(new Uri("tortavio://SelectTargetObjectViewModel?taskid=" + TaskId + "&taskname=" + TaskName), null, nodeList);
        }

        private void InitSearchPanel()
        {

        }

        /// <summary>
        /// Navigation callback that shows the delivered view model through SearchContent.
        /// </summary>
        private void NavigateCallBack(HViewModelBase obj)
        {
            SearchContent = obj;
        }


        /// <summary>
        /// Undoes what the constructor helpers and Initialized registered: the closing hook and the
        /// seven bus tokens from InitCommand and InitDataImportCommand. It then disposes the target
        /// view and each chart's diagram view model, and clears the shared container last.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Clears the "Node" clipboard entry so copied nodes cannot be pasted after the page is
            // gone.
            HClipboard.Clear("Node");
            SystemContext.AppClosingEvent -= AppClosing;
            MessageEventBus.Instance.UnSubscribe(MessageTokens.CommunityDiagramPDFExportStart, CommunityDiagramPDFExport);
            MessageEventBus.Instance.UnSubscribe(MessageTokens.RefreshurFromImportData, PhoneDetailChanged);
            MessageEventBus.Instance.UnSubscribe(MessageTokens.CustomImportData, OnCustomImport);
            MessageEventBus.Instance.UnSubscribe(MessageTokens.StartAnalysis, StartAnalysis);
            MessageEventBus.Instance.UnSubscribe(MessageTokens.DataToMap, OnDataToMap);
            MessageEventBus.Instance.UnSubscribe(MessageTokens.AddTargetEvent, OnAddTarget);
            MessageEventBus.Instance.UnSubscribe(MessageTokens.TagRedoUndoEvent, OnTagRedoUndo);

            TargetObjectModel.InitTargetEvent();

            TargetObjectView.Dispose();

            if (DiagramList != null)
            {
                foreach (ChartItem item in DiagramList)
                {
                    RelationDiagramViewModel vm = item.DiagramViewModel;
                    // Charts that were never selected have no DiagramViewModel, so the
                    // null-conditional skips them.
                    vm?.Dispose();
                }
            }
            ModelContainer.Current.Clear();
        }

        #region 数据分析Command定义
        /// <summary>
        /// The five quick-analysis commands below share one pattern: they open the target selection
        /// window with the selected chart's object nodes. They differ only in the filtertype and
        /// iscommon values placed in the URI.
        /// </summary>
        public ICommand ObjectAnalysisCommand { get; set; }
        public ICommand FundAnalysisCommand { get; set; }
        public ICommand CommunicateAnalysisCommand { get; set; }
        public ICommand CommonFundAnalysisCommand { get; set; }
        public ICommand CommonCommunicateAnalysisCommand { get; set; }
        /// <summary>
        /// 战法分析（Diagram_MainView_rdb_BattleAnaly）：打开战法窗口，资金快进快出与资金来源去向
        /// </summary>
        public ICommand TacticsCommand { get; set; }
        #endregion

        /// <summary>
        /// A static constructor runs once for the type. The two routed-command bindings are
        /// therefore registered once for every MetroWindow, and they handle ShowPersonInfo and
        /// ShowOpenAccount even when no MainViewModel is alive.
        /// </summary>
        static MainViewModel()
        {
            CommandBinding showPersonInfoBinding = new CommandBinding(GlobalCommands.ShowPersonInfoCommand, OnShowPersonInfoCommandExecute);
            CommandManager.RegisterClassCommandBinding(typeof(MetroWindow), showPersonInfoBinding);
            CommandBinding showOpenAccountInfoBinding = new CommandBinding(GlobalCommands.ShowOpenAccountCommand, OnShowOpenAccountCommandExecute);
            CommandManager.RegisterClassCommandBinding(typeof(MetroWindow), showOpenAccountInfoBinding);
            // Registering the tag operation name here, before any page exists, means commands
            // built in OnTagRedoUndo are accepted by the undo service from the first use.
            HUndoRedoService.AllowOperater.Add(CreateOrUpdateTags);
        }

        private void InitDataAnalysisCommand()
        {
            ObjectAnalysisCommand = new DelegateCommand(ObjectAnalysisCommandExecute);
            FundAnalysisCommand = new DelegateCommand(FundAnalysisCommandExecute);
            CommunicateAnalysisCommand = new DelegateCommand(CommunicateAnalysisCommandExecute);
            CommonFundAnalysisCommand = new DelegateCommand(CommonFundAnalysisCommandExecute);
            CommonCommunicateAnalysisCommand = new DelegateCommand(CommonCommunicateAnalysisCommandExecute);
            // The tactics window is opened without a task id; the extra arguments are passed
            // straight to OpenWindow.
            TacticsCommand = new DelegateCommand(obj => NavigationService.OpenWindow<RsToolWindow>(new Uri("tortavio://TacticsManagerViewModel"), null, null, false, true));
        }


        /// <summary>
        /// 显示人员详情
        /// </summary>
        private static void OnShowPersonInfoCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // The static handler has no TaskId, so it uses the task most recently recorded by
            // InitParm.
            string taskId = SystemContext.CurrentOpenedTaskId;
            // The command source must be a ContentControl whose DataContext is an HViewModelBase,
            // because the window is opened through that view model's NavigationService; otherwise
            // nothing happens.
            ContentControl frameWindow = e.Source as ContentControl;
            if (frameWindow != null)
            {
                HViewModelBase vm = frameWindow.DataContext as HViewModelBase;
                if (vm != null)
                {
                    string name = e.Parameter as string;
                    //如果姓名参数不存在，那么客户端就没权限查看了
                    if (!string.IsNullOrWhiteSpace(name))
                    {
                        try
                        {
                            if (RelationshipServiceProxy.Instance.GetPersonByName(taskId, name) == null)
                            {
                                return;
                            }
                        }
                        catch (Exception ex)
                        {
                            ExceptionHelper.CatchAndLog(ex, "获取人员信息失败！" + ex.Message);
                        }
                    }
                    // The parameter is appended as-is after "&name=", so the URI carries exactly
                    // what the command was given.
                    vm.NavigationService.OpenWindow<RsToolWindow>(new Uri($"tortavio://ShowPersonInfoViewModel?taskid={taskId}" + "&name=" + e.Parameter));
                }
            }
        }

        /// <summary>
        /// 显示开户资料(根据账号自动加载)
        /// </summary>
        private static void OnShowOpenAccountCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // Follows the same pattern as the person handler: the source must be a ContentControl
            // with an HViewModelBase DataContext, or nothing happens.
            ContentControl frameWindow = e.Source as ContentControl;
            if (frameWindow != null)
            {
                HViewModelBase vm = frameWindow.DataContext as HViewModelBase;
                if (vm != null)
                {
                    string account = e.Parameter as string;
                    //如果账号参数不存在，那么客户端就没权限查看了
                    if (!string.IsNullOrWhiteSpace(account))
                    {
                        try
                        {
                            if (RelationshipServiceProxy.Instance.GetBankAccountInfoByAccount(account) == null)
                            {
                                return;
                            }
                        }
                        catch (Exception ex)
                        {
                            ExceptionHelper.CatchAndLog(ex, "获取开户信息失败！" + ex.Message);
                        }
                    }
                    vm.NavigationService.OpenWindow<RsToolWindow>(new Uri("tortavio://ShowOpenAccountViewModel?account=" + e.Parameter));
                }
            }
        }

        /// <summary>
        /// 快速对象分析
        /// </summary>
        /// <param name="obj"></param>
        private void ObjectAnalysisCommandExecute(object obj)
        {
            // Without a selected chart there is no diagram to take nodes from, so the command does
            // nothing.
            if (SelectedItem == null)
            {
                return;
            }
            //nodeList中存的是对象，由于类型不同，无法直接类型转换过来
            List<RelationshipNode> nodeList = SelectedItem.DiagramViewModel.DiagramSource.InternalItems.Where(T => T.Content is ObjectViewModelBase).ToList();
            // Person filter. The command parameter becomes the window title through ToString, so
            // the binding must pass a non-null value.
            NavigationService.OpenWindow<RsToolWindow>(new Uri("tortavio://SelectTargetObjectViewModel?taskid=" + TaskId + "&taskname=" + TaskName + "&filtertype=" + (int)TargetSearchTypes.Person + "&title=" + obj.ToString()), null, nodeList);
        }

        /// <summary>
        /// 快速资金分析
        /// </summary>
        /// <param name="obj"></param>
        private void FundAnalysisCommandExecute(object obj)
        {
            if (SelectedItem == null)
            {
                return;
            }
            //nodeList中存的是对象，由于类型不同，无法直接类型转换过来
            List<RelationshipNode> nodeList = SelectedItem.DiagramViewModel.DiagramSource.InternalItems.Where(T => T.Content is ObjectViewModelBase).ToList();
            // Same flow as the object analysis, with the bank-card filter selecting fund analysis.
            NavigationService.OpenWindow<RsToolWindow>(new Uri("tortavio://SelectTargetObjectViewModel?taskid=" + TaskId + "&taskname=" + TaskName + "&filtertype=" + (int)TargetSearchTypes.BankCard + "&title=" + obj.ToString()), null, nodeList);
        }

        /// <summary>
        /// 快速通话分析
        /// </summary>
        /// <param name="obj"></param>
        private void CommunicateAnalysisCommandExecute(object obj)
        {
            if (SelectedItem == null)
            {
                return;
            }
            //nodeList中存的是对象，由于类型不同，无法直接类型转换过来
            List<RelationshipNode> nodeList = SelectedItem.DiagramViewModel.DiagramSource.InternalItems.Where(T => T.Content is ObjectViewModelBase).ToList();
            // Uses the phone filter, so the selection window starts a call-relationship analysis.
            NavigationService.OpenWindow<RsToolWindow>(new Uri("tortavio://SelectTargetObjectViewModel?taskid=" + TaskId + "&taskname=" + TaskName + "&filtertype=" + (int)TargetSearchTypes.Phone + "&title=" + obj.ToString()), null, nodeList);
        }

        /// <summary>
        /// 快速共同联系人
        /// </summary>
        /// <param name="obj"></param>
        private void CommonFundAnalysisCommandExecute(object obj)
        {
            if (SelectedItem == null)
            {
                return;
            }
            //nodeList中存的是对象，由于类型不同，无法直接类型转换过来
            List<RelationshipNode> nodeList = SelectedItem.DiagramViewModel.DiagramSource.InternalItems.Where(T => T.Content is ObjectViewModelBase).ToList();
            // Bank-card filter plus iscommon=true, which asks the window for the
            // common-counterpart form of fund analysis.
            NavigationService.OpenWindow<RsToolWindow>(new Uri("tortavio://SelectTargetObjectViewModel?taskid=" + TaskId + "&taskname=" + TaskName + "&filtertype=" + (int)TargetSearchTypes.BankCard + "&iscommon=true" + "&title=" + obj.ToString()), null, nodeList);
        }

        /// <summary>
        /// 快速共同联系人(通话)
        /// </summary>
        /// <param name="obj"></param>
        private void CommonCommunicateAnalysisCommandExecute(object obj)
        {
            if (SelectedItem == null)
            {
                return;
            }
            //nodeList中存的是对象，由于类型不同，无法直接类型转换过来
            List<RelationshipNode> nodeList = SelectedItem.DiagramViewModel.DiagramSource.InternalItems.Where(T => T.Content is ObjectViewModelBase).ToList();
            // Phone filter plus iscommon=true, the common-contact form of the call analysis.
            NavigationService.OpenWindow<RsToolWindow>(new Uri("tortavio://SelectTargetObjectViewModel?taskid=" + TaskId + "&taskname=" + TaskName + "&filtertype=" + (int)TargetSearchTypes.Phone + "&iscommon=true" + "&title=" + obj.ToString()), null,nodeList);
        }
        #region 数据导入命令定义
        /// <summary>
        /// 导入本地话单清单数据
        /// </summary>
        public ICommand ImportPhoneDataCommand { get; set; }

        /// <summary>
        /// 导入本地银行流水
        /// </summary>
        public ICommand ImportBankBillDataCommand { get; set; }

        /// <summary>
        /// 导入人员
        /// </summary>
        public ICommand ImportPersonDataCommand { get; set; }

        /// <summary>
        /// 图表数据查看
        /// </summary>
        public ICommand CustomImportCommand { get; set; }
        #endregion

        /// <summary>
        /// Creates the four import commands and subscribes the two import-result tokens; Dispose
        /// unsubscribes both.
        /// </summary>
        private void InitDataImportCommand()
        {
            ImportPhoneDataCommand = new DelegateCommand(ImportPhoneDataCommandExecute);
            ImportBankBillDataCommand = new DelegateCommand(ImportBankBillDataCommandExecute);
            ImportPersonDataCommand = new DelegateCommand(ImportPersonDataCommandExecute);
            CustomImportCommand = new DelegateCommand(CustomImportCommandExecute);
            MessageEventBus.Instance.Subscribe(MessageTokens.RefreshurFromImportData, PhoneDetailChanged);
            MessageEventBus.Instance.Subscribe(MessageTokens.CustomImportData, OnCustomImport);
        }

        /// <summary>
        /// 导入银行流水命令执行
        /// </summary>
        /// <param name="obj"></param>
        private void ImportBankBillDataCommandExecute(object obj)
        {
            // Only the bank import checks the product: a ValidityDate of zero opens the purchase
            // window instead of the import.
            if (SystemContext.Product.ValidityDate == 0)
            {
                SystemContext.MainViewModel?.NavigationService.OpenWindow<RsMessageWindow>(new Uri("tortavio://PurchaseInfoViewModel"));
                return;
            }
            // The import window reads "TaskId" and "TemplateType" from this dictionary, and the
            // template value selects the bank-statement layout.
            Dictionary<string, object> paramDict = new Dictionary<string, object>();
            paramDict.Add("TaskId", TaskId);
            paramDict.Add("TemplateType", TemplateTypes.银行流水模板);
            NavigationService.OpenWindow<RsToolWindow>(new Uri("tortavio://dataimport/importviewmodel"), null, paramDict);
        }

        /// <summary>
        /// 导入话单清单命令执行
        /// </summary>
        /// <param name="obj"></param>
        private void ImportPhoneDataCommandExecute(object obj)
        {
            // Same import window as the bank import, but with the call-record template and no
            // product check.
            Dictionary<string, object> paramDict = new Dictionary<string, object>();
            paramDict.Add("TaskId", TaskId);
            paramDict.Add("TemplateType", TemplateTypes.话单清单模板);
            NavigationService.OpenWindow<RsToolWindow>(new Uri("tortavio://dataimport/importviewmodel"), null, paramDict);
        }

        /// <summary>
        /// 导入人员命令执行
        /// </summary>
        /// <param name="obj"></param>
        private void ImportPersonDataCommandExecute(object obj)
        {
            //导入画布人员
            List<PersonInfoModel> personList = SelectedItem?.DiagramViewModel.DiagramSource.InternalItems?.Select(t => t?.Content as PersonInfoModel).ToList();

            // personList holds a null for every node that is not a PersonInfoModel, because `as`
            // yields null, and the loop skips those nulls and any null DTO. With no selected
            // chart, personList is null, and an empty persons list is still passed under
            // "PersonData".
            List<PersonDto> persons = new List<PersonDto>();
            if (personList != null)
            {
                foreach (var item in personList)
                {
                    if (item != null)
                    {
                        var person = item.MapToDto();
                        if (person != null)
                        {
                            persons.Add(person);
                        }
                    }
                }
            }
            //导入人员模板
            Dictionary<string, object> paramDict = new Dictionary<string, object>();
            paramDict.Add("TaskId", TaskId);
            paramDict.Add("TemplateType", TemplateTypes.人员模板);
            paramDict.Add("PersonData", persons);
            NavigationService.OpenWindow<RsToolWindow>(new Uri("tortavio://dataimport/importviewmodel"), null, paramDict);
        }

        /// <summary>
        /// 自定义导入
        /// </summary>
        /// <param name="obj"></param>
        void CustomImportCommandExecute(object obj)
        {
            // Lets the user pick one data file. The chosen path is passed to the custom import
            // window as its parameter, and the window's callback does nothing here.
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Filter = "数据文件|*.csv;*.xlsx;*.xls;*.txt";
            fileDialog.Multiselect = false;
            fileDialog.Title = "请选择数据文件";
            if (fileDialog.ShowDialog() == true)
            {
                NavigationService.OpenWindow<RsToolWindow>(new Uri("tortavio://CustomImportViewModel?taskId=" + TaskId), (HViewModelBase callback) =>
                {
                }, fileDialog.FileName);
            }
        }

        /// <summary>
        /// 导入明细变化处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void PhoneDetailChanged(object sender, MessageEventArgs args)
        {
            // Reacts to results published by the import windows. Argument is an object[] whose
            // first element names the data kind and whose second holds the ids. Each case applies
            // the change to every loaded diagram. Unknown event types are ignored. Any exception
            // from a bad payload, such as a failed cast or a short array, is shown as a single
            // update failure.
            List<string> elementList;
            try
            {
                if (args != null)
                {
                    switch (args.EventType)
                    {
                        case "BingdingPerson":
                            {
                                // For "BingdingPerson", the second element is a list whose first
                                // two entries are passed to each diagram to rebind the number to a
                                // person.
                                object[] data = args.Argument as object[];
                                elementList = data[1] as List<string>;
                                if (data[0].ToString() == "Phone")
                                {
                                    foreach (ChartItem item in DiagramList)
                                    {
                                        item.DiagramViewModel?.ChangedPhonePerson(elementList[0], elementList[1]);
                                    }
                                }
                                else if (data[0].ToString() == "BankCard")
                                {
                                    foreach (ChartItem item in DiagramList)
                                    {
                                        item.DiagramViewModel?.ChangedBankCardPerson(elementList[0], elementList[1]);
                                    }
                                }
                            }
                            break;
                        case "ImportComplated":
                            {
                                // For phone and bank imports, an empty id list only shows a hint
                                // and returns. Otherwise the user is asked whether to analyse, and
                                // canAdd records the answer. The import is pushed to every loaded
                                // diagram either way, with canAdd telling it whether to draw.
                                // Example: 3 phones imported and the user declines, so
                                // AddImportPhones(list, false) runs on each diagram.
                                bool canAdd = false;
                                object[] data = args.Argument as object[];
                                elementList = data[1] as List<string>;
                                string showStr = string.Empty;
                                string subStr = string.Empty;
                                //话单清单模板数据
                                if (data[0].ToString() == "话单清单模板")
                                {
                                    if (elementList == null || elementList.Count == 0)
                                    {//在【数据管理】页面关联人员
                                        showStr = "本次识别目标0个";
                                        subStr = "请前往【数据管理】关联人员";
                                        TORTAVIOMessageBox.Confirm("提示", showStr, null, EnLayoutDirectionTypes.LeftToRight, msgDescription: subStr);
                                        return;
                                    }
                                    else
                                    {
                                        showStr = $"本次识别目标{elementList.Count}个";
                                        subStr = "是否进行通话关系分析？";
                                        if (TORTAVIOMessageBox.Confirm("确认", showStr, null, EnLayoutDirectionTypes.LeftToRight, msgDescription: subStr))
                                        {
                                            canAdd = true;
                                        }
                                    }
                                    // The progress maximum is the number of diagrams that have a
                                    // view model; charts never opened are not updated.
                                    BusyIndicator.BeginAutoBusy(() =>
                                    {
                                        // diagramItems is a deferred query, so Count() and the
                                        // foreach each enumerate DiagramList.
                                        var diagramItems = DiagramList.Where(T => T.DiagramViewModel != null);
                                        BusyIndicator.SetValue(0);
                                        BusyIndicator.SetMaxValue(diagramItems.Count());
                                        foreach (ChartItem item in diagramItems)
                                        {
                                            item.DiagramViewModel?.AddImportPhones(elementList, canAdd);
                                            BusyIndicator.SetValue(1);
                                        }
                                    });
                                }
                                else if (data[0].ToString() == "银行流水模板")
                                {
                                    if (elementList == null || elementList.Count == 0)
                                    {
                                        //在【数据管理】页面关联人员
                                        showStr = "本次识别目标0个";
                                        subStr = "请前往【数据管理】关联人员";
                                        TORTAVIOMessageBox.Confirm("提示", showStr, null, EnLayoutDirectionTypes.LeftToRight, msgDescription: subStr);
                                        return;
                                    }
                                    else
                                    {
                                        subStr = "是否进行资金流向分析？";
                                        showStr = $"本次识别目标{elementList.Count}个";
                                        if (TORTAVIOMessageBox.Confirm("确认", showStr, null, EnLayoutDirectionTypes.LeftToRight, msgDescription: subStr))
                                        {
                                            canAdd = true;
                                        }
                                    }
                                    BusyIndicator.BeginAutoBusy(() =>
                                    {
                                        var diagramItems = DiagramList.Where(T => T.DiagramViewModel != null);
                                        BusyIndicator.SetValue(0);
                                        BusyIndicator.SetMaxValue(diagramItems.Count());

                                        foreach (ChartItem item in diagramItems)
                                        {
                                            item.DiagramViewModel?.AddImportBankCards(elementList, canAdd);
                                            BusyIndicator.SetValue(1);
                                        }
                                    });
                                }
                                else if (data[0].ToString() == "人员模板")
                                {
                                    // Person imports need no prompt, so canAdd is fixed to true.
                                    canAdd = true;
                                    BusyIndicator.BeginAutoBusy(() =>
                                    {
                                        var diagramItems = DiagramList.Where(T => T.DiagramViewModel != null);
                                        BusyIndicator.SetValue(0);
                                        BusyIndicator.SetMaxValue(diagramItems.Count());
                                        // The merged person list is fetched once inside the busy
                                        // action and shared by every diagram.
                                        List<PersonDto> personDatas = RelationshipServiceProxy.Instance.GetMergePerson();
                                        foreach (ChartItem item in diagramItems)
                                        {
                                            item.DiagramViewModel?.AddImportPerson(personDatas, canAdd);
                                            BusyIndicator.SetValue(1);
                                        }
                                    });
                                }
                            }
                            break;
                        case "ImportClosed":// 导入弹窗关闭
                            {
                                // When the import window closes, each diagram with a view model
                                // refreshes the imported ids for the matching template. The filter
                                // on a non-null view model lets these calls skip the
                                // null-conditional.
                                object[] data = args.Argument as object[];
                                elementList = data[1] as List<string>;
                                var diagramItems = DiagramList.Where(T => T.DiagramViewModel != null);
                                if (data[0].ToString() == "话单清单模板")
                                {
                                    foreach (ChartItem item in diagramItems)
                                    {
                                        item.DiagramViewModel.UpdateAddImportPhones(elementList);
                                    }
                                }
                                else if (data[0].ToString() == "银行流水模板")
                                {
                                    foreach (ChartItem item in diagramItems)
                                    {
                                        item.DiagramViewModel.UpdateImportBankCards(elementList);
                                    }
                                }
                                else if (data[0].ToString() == "人员模板")
                                {
                                    foreach (ChartItem item in diagramItems)
                                    {
                                        item.DiagramViewModel.UpdateAddImportPerson(elementList);
                                    }
                                }
                            }
                            break;
                        case "DeleteDetail":
                            {
                                // For "DeleteDetail", the second element is a single id, and each
                                // diagram removes the phone or bank-card details that refer to it.
                                object[] data = args.Argument as object[];
                                if (data[0].ToString() == "Phone")
                                {
                                    foreach (ChartItem item in DiagramList)
                                    {
                                        item.DiagramViewModel?.RemovePhoneDetail(data[1].ToString());
                                    }
                                }
                                else if (data[0].ToString() == "BankCard")
                                {
                                    foreach (ChartItem item in DiagramList)
                                    {
                                        item.DiagramViewModel?.RemoveBankCardDetail(data[1].ToString());
                                    }
                                }
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from any case end up here, so one malformed message does not propagate to
                // the bus.
                ExceptionHelper.Show(ex, $"更新图表失败。");
            }
        }

        /// <summary>
        /// Only the selected chart receives the custom data, but the progress maximum still counts
        /// every diagram with a view model. Argument must be a tuple of content properties and
        /// manual links; any other type is passed on as null.
        /// </summary>
        private void OnCustomImport(object sender, MessageEventArgs args)
        {
            BusyIndicator.BeginAutoBusy(() =>
            {
                BusyIndicator.SetBusyContent("正在导入数据……");
                var diagramItems = DiagramList.Where(T => T.DiagramViewModel != null);
                Tuple<List<IContentProperty>, List<ManualRelationLink>> data = args.Argument as Tuple<List<IContentProperty>, List<ManualRelationLink>>;
                BusyIndicator.SetValue(0);
                BusyIndicator.SetMaxValue(diagramItems.Count());
                foreach (ChartItem item in diagramItems)
                {
                    if (item.IsSelected)
                    {
                        item.DiagramViewModel?.AddCustomImportData(data);
                        BusyIndicator.SetValue(1);
                    }
                }
            });
        }

        /// <summary>
        /// 数据上图：资金分析所选账号及其间的资金往来画入当前图表
        /// </summary>
        private void OnDataToMap(object sender, MessageEventArgs args)
        {
            // Null or empty accounts are dropped and duplicates removed. Example: ["A", "", "A",
            // "B"] becomes ["A", "B"]. Nothing happens without accounts or without a selected,
            // opened diagram.
            var accounts = (args?.Argument as List<string>)?.Where(T => !string.IsNullOrEmpty(T)).Distinct().ToList();
            if (accounts == null || accounts.Count == 0 || SelectedItem?.DiagramViewModel == null)
                return;
            SelectedItem.DiagramViewModel.BankRelationAnalysis(new BankRelationSearchDto { TaskId = TaskId, BankCodeList = accounts });
        }

        /// <summary>
        /// 设为目标：Argument 为 {"BankCard"/"Phone", 号码}，各图表中该号码的节点标为目标
        /// </summary>
        private void OnAddTarget(object sender, MessageEventArgs args)
        {
            // At least two elements are required: the kind and the number. Both are converted with
            // ToString, and each loaded diagram marks the matching node.
            object[] data = args?.Argument as object[];
            if (data == null || data.Length < 2)
                return;
            foreach (ChartItem item in DiagramList)
            {
                item.DiagramViewModel?.SetTarget(data[0]?.ToString(), data[1]?.ToString());
            }
        }

        /// <summary>
        /// 标签撤销重做：分析界面选定的标签写入，作为当前图表中可撤销的一步（撤销时恢复原有标签）
        /// </summary>
        private void OnTagRedoUndo(object sender, MessageEventArgs args)
        {
            // The payload arrives as the sender, not in args. A non-null dictionary must hold all
            // three keys, because the indexer throws for a missing one. The models and the new
            // titles are required; oldDic may be null.
            var data = sender as Dictionary<string, object>;
            var models = data?["tagApplyModels"] as List<ModifyApplyCustomTagModel>;
            var oldDic = data?["oldDic"] as Dictionary<string, List<string>>;
            var titles = data?["titlesObject"] as List<string>;
            if (models == null || titles == null)
                return;
            // Sets TitleNames on every model through the given selector and then writes them in
            // one call. A service failure is logged and swallowed, so the undo step is still
            // recorded.
            Action<Func<ModifyApplyCustomTagModel, List<string>>> apply = names =>
            {
                models.ForEach(T => T.TitleNames = names(T));
                try
                {
                    CustomTagClient.Instance.CreateOrUpdateTags(models, TaskId);
                }
                catch (Exception ex)
                {
                    ExceptionHelper.CatchAndLog(ex);
                }
            };
            // Redo gives every model the new titles. Undo gives each model its old list from
            // oldDic, keyed by TagValue, or an empty list when there is none. Example: oldDic
            // {"x": ["a"]} restores ["a"] for TagValue "x" and [] for "y".
            var command = new Telerik.Windows.Diagrams.Core.UndoableDelegateCommand(CreateOrUpdateTags, redo => apply(T => titles),
                undo => apply(T => oldDic != null && T.TagValue != null && oldDic.TryGetValue(T.TagValue, out var old) ? old : new List<string>()));
            // Running the command through the selected diagram places it on that diagram's undo
            // stack. Without an opened diagram it is executed once and cannot be undone.
            if (SelectedItem?.DiagramViewModel != null)
            {
                SelectedItem.DiagramViewModel.ExcuteCommand(command);
            }
            else
            {
                command.Execute(null);
            }
        }

        /// <summary>
        /// 标签写入的撤销命令名（登记在 HUndoRedoService.AllowOperater 中才记入撤销）
        /// </summary>
        const string CreateOrUpdateTags = "CreateOrUpdate Tags";

        #region 关系图Command定义
        /// <summary>
        /// 新增关系图Command
        /// </summary>
        public ICommand AddDiagramCommand { get; set; }
        /// <summary>
        /// 图表排序Command
        /// </summary>
        public ICommand DropCommand { get; set; }
        /// <summary>
        /// 删除关系图Command
        /// </summary>
        public ICommand DeleteDiagramCommand { get; set; }
        /// <summary>
        /// 重命名关系图Command
        /// </summary>
        public ICommand RenameDiagramCommand { get; set; }
        /// <summary>
        /// 发布当前关系图到社区Command
        /// </summary>
        public ICommand PublishCommunityCommand { get; set; }
        #endregion

        /// <summary>
        /// 关系图表
        /// </summary>
        private ObservableCollection<ChartItem> diagramList;

        /// <summary>
        /// 关系图表
        /// </summary>
        public ObservableCollection<ChartItem> DiagramList { get { return diagramList; } set { diagramList = value; } }

        /// <summary>
        /// 获取当前选中图表
        /// </summary>
        public ChartItem SelectedItem { get { return DiagramList.FirstOrDefault(t => t.IsSelected); } }

        /// <summary>
        /// 目标管理View
        /// </summary>
        public static TargetObjectMangeViewModel TargetObjectView { get; private set; }

        /// <summary>
        /// Created in Initialized for the current task; AddDiagramCommandExecute draws its "chart"
        /// numbers for default diagram names.
        /// </summary>
        public static IndexSequence IndexSequence { get; private set; }
        /// <summary>
        /// 话单连接线设置
        /// </summary>
        public static string PhoneLinkColor { get; set; }

        /// <summary>
        /// 资金连接线设置
        /// </summary>
        public static string BankLinkColor { get; set; }
        /// <summary>
        /// 手工连接线设置
        /// </summary>
        public static string ManualLinkColor { get; set; }
        /// <summary>
        /// 初始化Command
        /// </summary>
        private void InitCommand()
        {
            // DiagramList is created before any handler that reads it can run. Five bus tokens are
            // subscribed here and released in Dispose.
            DiagramList = new ObservableCollection<ChartItem>();
            AddDiagramCommand = new DelegateCommand(AddDiagramCommandExecute);
            DropCommand = new DelegateCommand(DropCommandExecute);
            DeleteDiagramCommand = new DelegateCommand(DeleteDiagramCommandExecute);
            PublishCommunityCommand = new DelegateCommand(PublishCommunityCommandExecute);
            MessageEventBus.Instance.Subscribe(MessageTokens.StartAnalysis, StartAnalysis);
            MessageEventBus.Instance.Subscribe(MessageTokens.DataToMap, OnDataToMap);
            MessageEventBus.Instance.Subscribe(MessageTokens.AddTargetEvent, OnAddTarget);
            MessageEventBus.Instance.Subscribe(MessageTokens.TagRedoUndoEvent, OnTagRedoUndo);
            MessageEventBus.Instance.Subscribe(MessageTokens.CommunityDiagramPDFExportStart, CommunityDiagramPDFExport);
        }

        /// <summary>
        /// 发布当前关系图到社区：未登录先登录；图表先保存，再以其缩略图打开发布窗口
        /// </summary>
        private void PublishCommunityCommandExecute(object obj)
        {
            // Needs the selected chart's live diagram control, and returns when there is none.
            var chart = SelectedItem;
            var diagram = chart?.DiagramViewModel?.DiagramSource?.Diagram;
            if (diagram == null)
            {
                return;
            }
            // A blank access token means the user is not logged in, so the login window opens
            // instead of publishing.
            if (string.IsNullOrWhiteSpace(SystemContext.User?.AccessToken))
            {
                NavigationService.OpenWindow<RsMessageWindow>(new Uri("tortavio://UserLoginViewModel"));
                return;
            }
            if (chart.DiagramViewModel.IsNeedSave())
            {
                // Unsaved changes are saved first, and WaitOne blocks until that finishes, so the
                // published id refers to stored content.
                chart.DiagramViewModel.Save().AsyncWaitHandle.WaitOne();
            }
            // Renders the diagram's whole render area on a white background as a JPEG thumbnail,
            // which the publish window receives as its cover parameter.
            var cover = Miverio.IA.Client.Windows.ImageThumbnail.GetJpgImage(diagram, System.Windows.Media.Brushes.White, new Rect(diagram.RenderSize), 400, 300, 90);
            NavigationService.OpenWindow<RsToolWindow>(new Uri("tortavio://StartPublicViewModel?taskid=" + TaskId + "&diagramid=" + chart.Id + "&diagramtype=关系"), null, cover);
        }

        /// <summary>
        /// 发布窗口要所发布图表的高清内容（发送者为图表 Id，参数为 PDF 路径）：把该图表画成 PDF，以（异常，路径）回复
        /// </summary>
        private void CommunityDiagramPDFExport(object sender, MessageEventArgs args)
        {
            // The requesting window sends the chart id as the sender and the PDF path as the
            // Argument. An id that matches no tab gets no reply at all.
            var chart = DiagramList.FirstOrDefault(t => t.Id == sender as string);
            if (chart == null)
            {
                return;
            }
            // Rendering the diagram control has to happen on the UI thread, so the export and the
            // reply both run there.
            ViewModelBase.InvokeOnUIThread(() =>
            {
                Tuple<Exception, string> result;
                try
                {
                    RelationshipDepict.ThinkingMap.ExportFileExtension.ExportPDF(chart.DiagramViewModel.DiagramSource.Diagram, false, (string)args.Argument, chart.Name, SystemContext.User?.UserName, DateTime.Now.ToString("yyyy-MM-dd"));
                    // A successful export replies with (null, path), a failure with (exception,
                    // null), so the publisher tells them apart by the first item.
                    result = Tuple.Create<Exception, string>(null, (string)args.Argument);
                }
                catch (Exception ex)
                {
                    result = Tuple.Create<Exception, string>(ex, null);
                }
                // The reply uses the chart id as its sender, so the requester can match it to its
                // own request.
                MessageEventBus.Instance.Publish(MessageTokens.CommunityDiagramPDFExportFinish, chart.Id, new MessageEventArgs { Argument = result });
            });
        }

        /// <summary>
        /// 发起分析
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void StartAnalysis(object sender, MessageEventArgs args)
        {
            // Handles the selection window's "start" message, and the sender must be that
            // SelectTargetObjectViewModel. Checked child targets become the search list, and the
            // filter fields are copied onto a search DTO. The resulting analysis runs on the
            // selected diagram inside a busy indicator.
            BusyIndicator.BeginAutoBusy(() =>
            {
                SelectTargetObjectViewModel selectTarget = sender as SelectTargetObjectViewModel;
                if (selectTarget.TargetSearchType == TargetSearchTypes.BankCard)//资金分析
                {
                    SelectFundAnalysisFilterViewModel filter = (SelectFundAnalysisFilterViewModel)selectTarget.FilterViewModel;
                    BankRelationSearchDto search = new BankRelationSearchDto();
                    search.TaskId = TaskId;
                    // The element numbers of every checked child across all groups are
                    // deduplicated, so a card listed under two groups is searched once.
                    search.BankCodeList = selectTarget.TargetList.SelectMany(T => T.Children).Where(T => T.IsChecked).Select(T => T.ElementNO).Distinct().ToList();//表头编码
                    // Frequency and money bounds are copied only when they are positive, so null
                    // or 0 leaves that side open. Example: BeginDealMoney 0 and EndDealMoney 5000
                    // set only MoneyEnd = 5000.
                    if (filter.BeginDealFrequency != null && filter.BeginDealFrequency > 0)
                    {
                        search.CountStart = filter.BeginDealFrequency;
                    }
                    if (filter.EndDealFrequency != null && filter.EndDealFrequency > 0)
                    {
                        search.CountEnd = filter.EndDealFrequency;
                    }
                    // The time range is copied as-is, nulls included.
                    search.StartDateTime = filter.BeginTime;
                    search.EndDateTime = filter.EndTime;
                    search.IsCommmentRelationship = selectTarget.IsAnalysisSameObject;
                    if (filter.BeginDealMoney != null && filter.BeginDealMoney > 0)
                    {
                        search.MoneyStart = (decimal)filter.BeginDealMoney;
                    }
                    if (filter.EndDealMoney != null && filter.EndDealMoney > 0)
                    {
                        search.MoneyEnd = (decimal)filter.EndDealMoney;
                    }
                    //另存为需要
                    SelectedItem.DiagramViewModel.FilterModelEntiry.IsCommmentRelationShip = search.IsCommmentRelationship;
                    // The filter is also stored on the diagram's FilterModelEntiry before the
                    // search, so a later save-as can reproduce it.
                    SelectedItem.DiagramViewModel.FilterModelEntiry.BankCodeList = search.BankCodeList;
                    SelectedItem.DiagramViewModel.BankRelationAnalysis(search);
                }
                else if (selectTarget.TargetSearchType == TargetSearchTypes.Phone)
                {
                    SelectCommunicateAnalysisFilterViewModel filter = (SelectCommunicateAnalysisFilterViewModel)selectTarget.FilterViewModel;
                    PhoneRelationSearchDto search = new PhoneRelationSearchDto();
                    search.TaskId = TaskId;
                    // Phone numbers are gathered and deduplicated the same way as bank codes. This
                    // branch has no money bounds.
                    search.PhoneList = selectTarget.TargetList.SelectMany(T => T.Children).Where(T => T.IsChecked).Select(T => T.ElementNO).Distinct().ToList();//电话号码
                    if (filter.BeginDealFrequency != null && filter.BeginDealFrequency > 0)
                    {
                        search.CountStart = filter.BeginDealFrequency;
                    }
                    if (filter.EndDealFrequency != null && filter.EndDealFrequency > 0)
                    {
                        search.CountEnd = filter.EndDealFrequency;
                    }
                    search.StartDateTime = filter.BeginTime;
                    search.EndDateTime = filter.EndTime;
                    search.IsCommmentRelationship = selectTarget.IsAnalysisSameObject;

                    //另存为需要
                    SelectedItem.DiagramViewModel.FilterModelEntiry.PhoneList = search.PhoneList;
                    SelectedItem.DiagramViewModel.FilterModelEntiry.IsAnalysisSameObject = search.IsCommmentRelationship;
                    //调用通话关系方法
                    SelectedItem.DiagramViewModel.PhoneRelationAnalysis(search);
                }
                else if (selectTarget.TargetSearchType == TargetSearchTypes.Person)
                {
                    // Person analysis passes the checked children's Ids without deduplication and
                    // without any filter.
                    List<string> objIdList = selectTarget.TargetList.SelectMany(T => T.Children).Where(T => T.IsChecked).Select(T => T.Id).ToList();
                    SelectedItem.DiagramViewModel.PersonRelationAnalysis(objIdList);
                }
            });
        }
        /// <summary>
        /// 获取图表列表数据
        /// </summary>
        private void GetDiagramList()
        {
            // IsBusy stays set until the completion callback's finally block.
            IsBusy = true;

            ProxyFactory.CreateAsyncProxy<List<RelationshipChartDto>>().BeginInvoke(() =>
              {
                  return RelationshipServiceProxy.Instance.GetRSChartList(TaskId);
              }, GetRSChartListComplated);
        }

        /// <summary>
        /// 获取图表列表数据回调
        /// </summary>
        /// <param name="ar"></param>
        /// <param name="fun"></param>
        private void GetRSChartListComplated(IAsyncResult ar, ProxyAsync<List<RelationshipChartDto>>.AsyncTask fun)
        {
            // Gets the list result, loads the link colours, then builds the tabs on the UI thread.
            // The first chart is selected and initialised; the others are initialised only when
            // selected, through Chart_SelectedChanged. An empty list creates a first diagram
            // instead.
            try
            {
                List<RelationshipChartDto> result = fun.EndInvoke(ar);
                // The static link colours are loaded before any tab is built, so every diagram
                // created afterwards can read them.
                GetLinkColorSetting();
                if (result.Count > 0)
                {
                    ViewModelBase.InvokeOnUIThread(() =>
                    {

                        foreach (var item in result)
                        {
                            //通过赋值构造函数创建对象
                            var chart = new ChartItem()
                            {
                                Id = item.Id,
                                Name = item.Name,
                                TaskId = item.TaskId,
                                Sort = item.Sort
                            };

                            // Both handlers are attached before the chart is added, so selection
                            // and inline renaming work as soon as the tab appears.
                            chart.SelectedChanged += Chart_SelectedChanged;
                            chart.Editing += RenameDiagramCommandExecute;
                            DiagramList.Add(chart);
                        }
                        var listFirst = DiagramList.FirstOrDefault();
                        if (listFirst != null)
                        {
                            listFirst.IsSelected = true;
                            listFirst.Init();
                            // SelectedItem has no setter, so its change is announced by hand after
                            // the flags change.
                            OnPropertyChanged(() => SelectedItem);
                        }
                    });
                }
                else
                {
                    //首次自建第一个关系图(无数据)
                    AddDiagramCommandExecute(null);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelper.Show(ex, $"获取图表数据失败。");
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// 获取设置颜色
        /// </summary>
        private void GetLinkColorSetting()
        {
            // Each colour falls back to a built-in default when the setting is missing or has no
            // value.
            PhoneLinkColor = RelationshipServiceProxy.Instance.GetSetting("PHONELINECOLOR")?.Value ?? "Purple";
            BankLinkColor = RelationshipServiceProxy.Instance.GetSetting("BANKLINECOLOR")?.Value ?? "Green";
            ManualLinkColor = RelationshipServiceProxy.Instance.GetSetting("MANUALLINECOLOR")?.Value ?? "#FFC00000";
        }

        /// <summary>
        /// 图表重命名命令执行
        /// </summary>
        /// <param name="obj"></param>
        private void RenameDiagramCommandExecute(object obj)
        {
            // Sends the chart's NewName to the service. Name is updated only after success, and a
            // failure restores the previous name and shows the error.
            var chart = obj as ChartItem;
            if (chart != null)
            {
                IsBusy = true;
                string oldName = chart.Name;

                ProxyFactory.CreateAsyncProxy<int>().BeginInvoke(() =>
                {
                    RelationshipServiceProxy.Instance.RSChartRemane(chart.Id, chart.NewName);
                    return 1;
                }, (ar, fun) =>
                {
                    try
                    {
                        fun.EndInvoke(ar);
                        chart.Name = chart.NewName;
                    }
                    catch (Exception ex)
                    {
                        chart.Name = oldName;
                        ExceptionHelper.Show(ex, $"重名失败。");
                    }
                    finally
                    {
                        IsBusy = false;
                    }
                });
            }
        }

        /// <summary>
        /// 删除关系图表命令
        /// </summary>
        /// <param name="obj"></param>
        void DeleteDiagramCommandExecute(object obj)
        {
            // Deletes only after the warning is confirmed, and only when the service returns true.
            // The tab before the deleted one is then selected, or the new first tab when the first
            // was removed. Example: deleting C from [A, B, C, D] selects B. Deleting the only tab
            // leaves SelectedItem null.
            if (obj is ChartItem chart)
            {
                BitmapImage bitmap = Application.Current.Resources["Tortavio_Icon_Warn_62x62"] as BitmapImage;
                if (ToolDialog.ShowConfirm("删除后，未被引用的图表数据将删除！",DialogInfoTypes.Error, null,bitmap,"确认删除",null,true,"请谨慎操作！"))
                {
                    IsBusy = true;
                    ProxyFactory.CreateAsyncProxy<bool>().BeginInvoke(() =>
                    {
                        return RelationshipServiceProxy.Instance.DeleteRSChart(chart.Id);
                    }, (ar, fun) =>
                    {
                        try
                        {
                            bool result = fun.EndInvoke(ar);
                            ViewModelBase.InvokeOnUIThread(() =>
                            {
                                if (result == true)
                                {
                                    var index = DiagramList.IndexOf(chart);
                                    DiagramList.Remove(chart);

                                    if (index > 0)
                                    {
                                        DiagramList[--index].IsSelected = true;
                                    }
                                    else if (DiagramList.FirstOrDefault() != null)
                                    {
                                        DiagramList.First().IsSelected = true;
                                    }

                                    OnPropertyChanged(() => SelectedItem);
                                }
                            });
                        }
                        catch (Exception ex)
                        {
                            ExceptionHelper.Show(ex, "删除图表失败。");
                        }
                        finally
                        {
                            IsBusy = false;
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Blocks a second add while the service call of the first is pending. It is reset on the
        /// UI thread after success, or on failure.
        /// </summary>
        bool addComplated = true;

        /// <summary>
        /// 添加图表类命令
        /// </summary>
        /// <param name="obj"></param>
        private void AddDiagramCommandExecute(object obj)
        {
            if (!addComplated)
            {
                return;
            }
            addComplated = false;
            IsBusy = true;
            ChartItem chart = new ChartItem();
            if (chart.DiagramViewModel?.IsSaveComplated == false)
            {
                return;
            }
            // The new chart sorts after every existing one. Example: Sort values [0, 3, 1] give
            // the new chart 4, and an empty list gives 0.
            if (DiagramList?.Count == 0)
            {
                chart.Sort = 0;
            }
            else
            {
                chart.Sort = DiagramList.Max(t => t.Sort) + 1;
            }
            // The default name is "关系图" followed by the next number from the task's "chart"
            // counter.
            chart.Name = "关系图" + IndexSequence.GetIndexSequence("chart").ToString();
            chart.TaskId = TaskId;
            ProxyFactory.CreateAsyncProxy<string>().BeginInvoke(() =>
            {
                return RelationshipServiceProxy.Instance.AddRelationshipChart(chart);
            }, (ar, fun) =>
            {
                try
                {
                    // The server's returned id becomes the chart's Id, and the handlers are
                    // attached before the tab is shown and selected.
                    string sourceId = fun.EndInvoke(ar);
                    chart.Id = sourceId;
                    chart.SelectedChanged += Chart_SelectedChanged;
                    chart.Editing += RenameDiagramCommandExecute;
                    ViewModelBase.InvokeOnUIThread(() =>
                    {

                        DiagramList.Add(chart);
                        chart.IsSelected = true;
                        OnPropertyChanged(() => SelectedItem);
                        addComplated = true;
                    });
                }
                catch (Exception ex)
                {
                    addComplated = true;
                    ExceptionHelper.Show(ex, "新增图表失败。");
                }
                finally
                {
                    IsBusy = false;
                }
            });
        }

        /// <summary>
        /// 图标拖动排序
        /// </summary>
        /// <param name="obj"></param>
        private void DropCommandExecute(object obj)
        {
            // The dropped order arrives as a List<ChartItem>. Each item goes into the DTO list as
            // it is, with its current Sort value. A failed sort only shows an error; the tabs are
            // not reordered back.
            if (obj is List<ChartItem> nodeList)
            {
                List<RelationshipChartDto> dtos = new List<RelationshipChartDto>();
                foreach (ChartItem node in nodeList)
                {
                    dtos.Add(node);
                }
                ProxyFactory.CreateAsyncProxy<int>().BeginInvoke(() =>
                {
                    RelationshipServiceProxy.Instance.SortChart(dtos);
                    return 1;
                }, (ar, fun) =>
                {
                    try
                    {
                        fun.EndInvoke(ar);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHelper.Show(ex, "图表排序失败。");
                    }
                });
            }
        }

        /// <summary>
        /// Acts only when a chart becomes selected. It clears the flag on every other chart,
        /// announces the new SelectedItem, and initialises the target so its diagram is built.
        /// Deselection events (obj false) are ignored.
        /// </summary>
        private void Chart_SelectedChanged(ChartItem target, bool obj)
        {
            if (obj)
            {
                foreach (var item in DiagramList.Where(T => T.IsSelected && T != target))
                {
                    item.IsSelected = false;
                }
                OnPropertyChanged(() => SelectedItem);
                target.Init();
            }
        }
    }
}
