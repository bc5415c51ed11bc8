/*
 * Drives a paged grid of survey archive cards. The main window's size decides how many cards fit
 * and how large they are, and each page is fetched from the server through a background proxy. The
 * results become card models with their menu callbacks attached, and then the page buttons are
 * rebuilt. Card actions (pin to top, edit, delete, open) call back into this class, and encrypted
 * archives first pass a password check, in a separate window for edit and delete or in an inline
 * prompt for opening. Most server calls end in a completion handler that reloads the current page
 * or page 1. The constructor subscribes to window resizing and a refresh message, and Dispose
 * removes both.
 */
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Miverio.IA.Client.Windows.Proxy;
using Miverio.IA.Infrastructure.Core;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using RelationshipDepict.ServiceProxy;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Telerik.Windows.Controls;

namespace RelationshipDepict.View
{
    /// <summary>
    /// 调查档案管理页面数据源
    /// </summary>
    [RegisterViewModelUrl(typeof(SurveyArchiveManageView), "analysis/home/SurveyArchiveManage")]
    public class SurveyArchiveManageViewModel : HViewModelBase
    {
       
        /// <summary>
        /// Bound to the add button. It also runs once by itself after initialization when the page
        /// was opened with the create flag.
        /// </summary>
        public System.Windows.Input.ICommand AddSurveyArchiveCommand { get; set; }

        /// <summary>
        /// Cards per page. The layout calculation replaces this default with rows times columns,
        /// and it is at least 1 because both factors are clamped to 1.
        /// </summary>
        private int PageSize { get; set; } = 6;
        /// <summary>
        /// One-based page number. It is turned into the zero-based index the server call takes, and
        /// it is read on the background thread when a fetch starts.
        /// </summary>
        private int currentPage { get; set; } = 1;
        /// <summary>
        /// Largest number of page buttons shown before ellipses are used. It is 6 when only one
        /// column fits and 9 otherwise.
        /// </summary>
        private int PageButtonCount { get; set; } = 9;

        /// <summary>
        /// Starts true so the empty-state view shows until the first page arrives.
        /// </summary>
        private bool isNullData = true;
        /// <summary>
        /// Model from the last password check, forget or close action. CheckPasswordComplated reads
        /// it only when the server answers, so a later assignment changes which archive gets
        /// opened.
        /// </summary>
        private TaskInfoModel CurrentTaskModel { get; set; }
        /// <summary>
        /// Archive total reported with the last non-empty page. FlushPageData divides it by
        /// PageSize to get the page count.
        /// </summary>
        private int TotalCount { get; set; }

        /// <summary>
        ///是否空数据
        /// </summary>
        public bool IsNullData
        {
            get
            {
                return isNullData;
            }
            set
            {
                isNullData = value;
                this.OnPropertyChanged("IsNullData");
            }
        }
        /// <summary>
        /// 任务列表
        /// </summary>
        private ObservableCollection<TaskInfoModel> _TaskInfoModelList = new ObservableCollection<TaskInfoModel>();
        public ObservableCollection<TaskInfoModel> TaskInfoModelList
        {
            get
            {
                return _TaskInfoModelList;
            }
            set
            {
                _TaskInfoModelList = value;
                this.OnPropertyChanged("TaskInfoModelList");
                // Only replacing the whole collection re-evaluates the empty flag here. Adding
                // items to it does not, so the loader calls SetNullData again after filling it.
                SetNullData();
            }
        }
        /// <summary>
        /// 设置无数据
        /// </summary>
        private void SetNullData()
        {
            // A null list leaves the flag as it was.
            if (TaskInfoModelList != null)
            {
                if (TaskInfoModelList.Count > 0)
                {
                    IsNullData = false;
                }
                else
                {
                    IsNullData = true;
                }
            }
        }

        /// <summary>
        /// 页码显示列表
        /// </summary>
        private ObservableCollection<PageInfoModel> _PageInfoModelList;
        public ObservableCollection<PageInfoModel> PageInfoModelList
        {
            get
            {
                return _PageInfoModelList;
            }
            set
            {
                _PageInfoModelList = value;
                this.OnPropertyChanged("PageInfoModelList");
            }
        }

        /// <summary>
        /// Base card width. The layout calculation overwrites it with this base plus a share of the
        /// spare width.
        /// </summary>
        private double _ItemWidth = 250;
        public double ItemWidth
        {
            get
            {
                return _ItemWidth;
            }
            set
            {
                _ItemWidth = value;
                this.OnPropertyChanged("ItemWidth");
            }
        }
        private double _ItemHeight = 220;
        public double ItemHeight
        {
            get
            {
                return _ItemHeight;
            }
            set
            {
                _ItemHeight = value;
                this.OnPropertyChanged("ItemHeight");
            }
        }
        /// <summary>
        /// Set by InitParm and read once in Initialized, so InitParm must run first for it to have
        /// any effect.
        /// </summary>
        private bool CreateNewrchive { get; set; } 
        /// <summary>
        /// 初始化传递参数
        /// </summary>
        /// <param name="param"></param>
        public override void InitParm(Dictionary<string, object> param = null)
        {
            if (param != null && param.ContainsKey("iscreate"))
            {
                // bool.Parse accepts only true or false in any letter case; any other text throws
                // FormatException.
                CreateNewrchive = bool.Parse(param["iscreate"].ToString());
            }
        }
        /// <summary>
        /// 上下文初始化方法
        /// </summary>
        public override void Initialized()
        {
            base.Initialized();
            // Computing the layout also resets to page 1 and starts the first fetch, so no
            // separate load call is needed.
            AutoAdaptiveByWindowSize();
            if (CreateNewrchive)
            {
                // Queued on the UI thread instead of run directly, so the creation window opens
                // after initialization has returned.
                BeginInvokeOnUIThread(() =>
                {
                    AddSurveyArchiveCommandExecute(null);
                });
            }
        }

        /// <summary>
        /// The pin, edit, delete and encryption actions are not commands here. They are delegates
        /// the loader hands to each card.
        /// </summary>
        public SurveyArchiveManageViewModel()
        {
            AddSurveyArchiveCommand = new DelegateCommand(AddSurveyArchiveCommandExecute);
            ChangePageCommand = new DelegateCommand(ChangePageCommandExecute);
            SelectedArchiveCommand = new DelegateCommand(SelectedArchiveCommandExecute);
            OpenArchiveCommand = new DelegateCommand(OpenArchiveCommandExecute);
            CheckPasswordCommand = new DelegateCommand(CheckPasswordCommandExecute);
            ForgetPasswordCommand = new DelegateCommand(ForgetPasswordCommandExecute);
            CloseCheckPasswordCommand = new DelegateCommand(CloseCheckPasswordCommandExecute);

            // Both subscriptions keep this instance reachable from the main window and the message
            // bus until Dispose removes them.
            SystemContext.MainWindow.SizeChanged += MainWindow_SizeChanged;
            MessageEventBus.Instance.Subscribe(MessageTokens.RefreshurveyArchiveManage, RefreshurveyArchiveManage);
        }

        /// <summary>
        /// 刷新数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void RefreshurveyArchiveManage(object sender, MessageEventArgs args)
        {
            object message = args.Argument;
            // A string argument is the id of one edited archive. Any other argument, including
            // null, means reload from page 1.
            string id = message as string;
            if (id != null)
            {      //编辑档案刷新列表
                // Only the name and thumbnail are copied into the existing card, so its callbacks,
                // selection and menu stay as they are. If the archive is not on the current page
                // or the server returns null, nothing changes.
                ProxyFactory.CreateAsyncProxy<bool>().BeginInvoke(() =>
                {
                    SurveyArchiveDto data = RelationshipDepictProxy.Instance.GetSurveyArchive(id);
                    if (data != null)
                    {
                        TaskInfoModel info = TaskInfoModelList.FirstOrDefault(T => T.Id == id);
                        if (info != null)
                        {
                            TaskInfoModel model = TaskInfoModel.MapToModel(data);
                            info.Name = model.Name;
                            info.Thumbnail = model.Thumbnail;
                        }
                    }
                    return true;
                });
                return;
            }
            // The worker only resets the page and starts another asynchronous fetch.
            ProxyFactory.CreateAsyncProxy<bool>().BeginInvoke(() =>
            {
                currentPage = 1;
                GetSurveyArchiveListByPage();
                return true;
            });
        }

        private void MainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Every resize event recomputes the layout and fetches again from page 1.
            AutoAdaptiveByWindowSize();
        }
        /// <summary>
        /// 适配 自动布局显示
        /// </summary>
        private void AutoAdaptiveByWindowSize()
        {
            double surplusWidth = SystemContext.MainWindow.ActualWidth - 140;//140是距离左右两边20的边距
            double surplusHeight = SystemContext.MainWindow.ActualHeight - 160;
            double itemHeight = 220;
            double itemWidth = 250;

            // The space left over after whole cards is shared among the cards of a row or column,
            // less 4 units per card.
            double remainderWidth = surplusWidth % itemWidth;
            double remainderHeight = surplusHeight % itemHeight;

            // Rows and columns are at least 1 even when the window is smaller than one card.
            // Example: a 1280 by 800 window leaves 1140 by 640, which gives 2 rows and 4 columns.
            // The width becomes 250 + floor((140 - 16) / 4) = 281, the height 220 + floor((200 -
            // 8) / 2) = 316, and PageSize becomes 8.
            int row = Math.Max(1, (int)Convert.ToInt16(Math.Floor(surplusHeight * 1.0 / (itemHeight * 1.0))));
            int col = Math.Max(1, (int)Convert.ToInt16(Math.Floor(surplusWidth * 1.0 / (itemWidth * 1.0))));

            ItemWidth = itemWidth + Math.Floor((remainderWidth - (col * 4)) * 1.0 / (col * 1.0));
            ItemHeight = itemHeight + Math.Floor((remainderHeight - (row * 4)) * 1.0 / (row * 1.0));
            PageSize = row * col;
            // A single column gets fewer page buttons. FlushPageData uses this count to decide
            // when ellipses appear.
            PageButtonCount = col==1? 6:9;
            // The page size has changed, so the old page number may no longer fit, and the list
            // restarts at page 1.
            currentPage = 1;
            GetSurveyArchiveListByPage();

        }
        public DelegateCommand ChangePageCommand { get; set; }
        public DelegateCommand SelectedArchiveCommand { get; set; }
        public DelegateCommand OpenArchiveCommand { get; set; }
        public DelegateCommand CheckPasswordCommand { get; set; }
        public DelegateCommand ForgetPasswordCommand { get; set; }
        public DelegateCommand CloseCheckPasswordCommand { get; set; }

        /// <summary>
        /// 跳转页码
        /// </summary>
        /// <param name="obj"></param>
        private void ChangePageCommandExecute(object obj)
        {
            // Type 0 is a numbered button whose text is its page, while ellipsis buttons carry
            // their target page in HidePageIndex. The first and last buttons built in
            // FlushPageData set no Type, so they take the numbered branch only if Type defaults to
            // 0.
            PageInfoModel model = obj as PageInfoModel;
            if (model.Type == 0)
            {
                currentPage = int.Parse(model.Content);
            }
            else
            { //跳页
                currentPage = model.HidePageIndex;
            }
            GetSurveyArchiveListByPage();
        }

        /// <summary>
        /// 选中档案
        /// </summary>
        /// <param name="obj"></param>
        private void SelectedArchiveCommandExecute(object obj)
        {
            // Single selection: every card is unchecked before the chosen one is checked.
            for (int i = 0; i < TaskInfoModelList.Count; i++)
            {
                TaskInfoModelList[i].IsChecked = false;
            }
            (obj as TaskInfoModel).IsChecked = true;
        }  

        /// <summary>
        /// 设置置顶
        /// </summary>
        /// <param name="obj"></param>
        private void SetIsTopCommandExecute(object obj)
        {
            TaskInfoModel model = obj as TaskInfoModel;
            if (model != null)
            {
                // The flag is toggled and the menu rebuilt locally before the server confirms. The
                // completion handler reloads the list in every outcome, which replaces these card
                // objects either way.
                model.IsTop = !model.IsTop;
                model.InitContextMenu();
                // The busy flag is cleared by the loader that the completion handler starts.
                IsBusy = true;
                ProxyFactory.CreateAsyncProxy<bool>().BeginInvoke(() =>
                {
                    return RelationshipDepictProxy.Instance.UpdateIsTopState(model.Id, model.IsTop);
                }, UpdateIsTopStateComplated);
            }
        }
        /// <summary>
        /// 更新置顶开始执行完成
        /// </summary>
        /// <param name="ar"></param>
        /// <param name="fun"></param>
        private void UpdateIsTopStateComplated(IAsyncResult ar, ProxyAsync<bool>.AsyncTask fun)
        {
            try
            {
                // Success goes back to page 1. A false result or an exception reloads the current
                // page instead, so the toggled card is replaced with what the server holds.
                bool result = fun.EndInvoke(ar);
                ar.AsyncWaitHandle.Close();
                // The dialog and the reload are marshalled to the UI thread; the exception path
                // below calls the loader directly.
                InvokeOnUIThread(() =>
                {
                    if (result)
                    {      //刷新
                      
                        currentPage = 1;
                        GetSurveyArchiveListByPage();
                    }
                    else
                    {
                        ToolDialog.ShowInfo("更新置顶状态失败！");
                        GetSurveyArchiveListByPage();
                    }
                });
            }
            catch (Exception ex)
            {
                // An exception without a message is shown with the default text, otherwise with
                // the operation's own failure text. The other completion handlers follow the same
                // pattern.
                if (string.IsNullOrWhiteSpace(ex.Message))
                {
                    LoggerHelper.ShowCommunicationError(ex);
                }
                else
                {
                    LoggerHelper.ShowCommunicationError(ex, "更新置顶状态失败！");
                }
                GetSurveyArchiveListByPage();
            }
        }

        /// <summary>
        /// 修改任务
        /// </summary>
        /// <param name="obj"></param>
        private void ModifyTaskCommandExecute(object obj)
        {
            TaskInfoModel model = obj as TaskInfoModel;
            if (model != null)
            {
                // An encrypted archive first opens a password window that receives the card. Only
                // a confirmed result closes that window and moves on to the edit window; a
                // rejected result does nothing here.
                if (model.IsEncryption)
                {     //检测密码
                    NavigationService.OpenWindow<RsToolWindow>(new Uri("tortavio://CheckPasswordViewModel?type=1"), (para) =>
                    {
                        var pm = para as CheckPasswordViewModel;
                        if (pm != null)
                        {
                            pm.ConfirmComplated = (flag) =>
                            {
                                if (flag)
                                {
                                    pm.Windowbase.Close();
                                    InvokeOnUIThread(() =>
                                    {
                                        GoToAddArchiveManageViewModel(model);
                                    });
                                }
                            };
                        }
                    }, model);
                    return;
                }
                GoToAddArchiveManageViewModel(model);
            }
        }
        /// <summary>
        /// 编辑档案
        /// </summary>
        /// <param name="model"></param>
        private void GoToAddArchiveManageViewModel(TaskInfoModel model)
        {
            // Type 1 opens the archive window in edit mode, with the card passed as its parameter.
            NavigationService.OpenWindow<RsToolWindow>(new Uri("tortavio://AddArchiveManageViewModel?type=1"), (para) =>
            {
                var pm = para as AddArchiveManageViewModel;
                if (pm != null)
                {
                    pm.ConfirmComplated = data =>
                    {
                        if (data != null)
                        {
                            // The returned object replaces the card with the same Id. It then gets
                            // the same four callbacks and a rebuilt context menu, as the loader
                            // gives every card. Only the first match is replaced, and nothing
                            // happens when that Id is not on the current page.
                            for (int index = 0; index < TaskInfoModelList.Count; index++)
                            {
                                if (TaskInfoModelList[index].Id.Equals(data.Id))
                                {
                                    TaskInfoModelList[index] = data;
                                    TaskInfoModelList[index].SetIsTopCommandExecute = SetIsTopCommandExecute;
                                    TaskInfoModelList[index].ModifyTaskCommandExecute = ModifyTaskCommandExecute;
                                    TaskInfoModelList[index].DeleteTaskCommandExecute = DeleteTaskCommandExecute;
                                    TaskInfoModelList[index].CancleEncryptionCommandExecute = CancleEncryptionCommandExecute;

                                    TaskInfoModelList[index].InitContextMenu();
                                    break;
                                }
                            }
                        }
                    };

                }
            }, model);
        }

        /// <summary>
        /// 删除任务
        /// </summary>
        /// <param name="obj"></param>
        private void DeleteTaskCommandExecute(object obj)
        {
            TaskInfoModel model = obj as TaskInfoModel;
            if (model != null)
            {
                // As with editing, an encrypted archive is checked in a password window first.
                // That window is handed to DeleteSurveyArchive so it is closed after the delete
                // confirmation.
                if (model.IsEncryption)
                {     //检测密码
                    this.NavigationService.OpenWindow<RsToolWindow>(new Uri("tortavio://CheckPasswordViewModel?type=1"), (para) =>
                    {
                        var pm = para as CheckPasswordViewModel;
                        if (pm != null)
                        {
                            pm.ConfirmComplated = (flag) =>
                            {
                                if (flag)
                                {
                                    DeleteSurveyArchive(model.Id, pm);
                                }
                            };
                        }
                    }, model);
                    return;
                }
                // Without encryption there is no password window to close.
                DeleteSurveyArchive(model.Id, null);
            }
        }
        /// <summary>
        /// 删除档案
        /// </summary>
        /// <param name="taskId"></param>
        private void DeleteSurveyArchive(string taskId, CheckPasswordViewModel cpvm)
        {
            // The confirmation dialog runs on the UI thread because this can be reached from the
            // password window's callback.
            InvokeOnUIThread(() =>
            {
                var tortavioImageLogo = Application.Current.Resources["Tortavio_Icon_Warn_62x62"] as System.Windows.Media.Imaging.BitmapImage;
                // Nothing is deleted unless the user confirms in this dialog.
                if (TORTAVIOMessageBox.Confirm("警告", "档案删除后不可恢复！", tortavioImageLogo, Miverio.IA.Client.Controls.EnLayoutDirectionTypes.LeftToRight, "确认删除", null, true, "是否要删除？"))
                {
                    IsBusy = true;
                    ProxyFactory.CreateAsyncProxy<bool>().BeginInvoke(() =>
                    {
                        return RelationshipDepictProxy.Instance.DeleteSurveyArchive(taskId);
                    }, DeleteSurveyArchiveComplated);
                }
                // The password window is closed whether or not the deletion was confirmed.
                if (cpvm != null)
                {
                    cpvm.Windowbase.Close();
                }
            });
        }

        /// <summary>
        /// 删除档案成功
        /// </summary>
        /// <param name="ar"></param>
        /// <param name="fun"></param>
        private void DeleteSurveyArchiveComplated(IAsyncResult ar, ProxyAsync<bool>.AsyncTask fun)
        {
            try
            {
                // On success the current page is reloaded. If that page is now empty, the loader
                // steps back one page.
                bool result = fun.EndInvoke(ar);
                ar.AsyncWaitHandle.Close();
                InvokeOnUIThread(() =>
                {
                    if (result)
                    {      //刷新
                      
                        GetSurveyArchiveListByPage();
                    }
                    else
                    {
                        ToolDialog.ShowInfo("删除档案失败！");
                    }
                });
            }
            catch (Exception ex)
            {
                if (string.IsNullOrWhiteSpace(ex.Message))
                {
                    LoggerHelper.ShowCommunicationError(ex);
                }
                else
                {
                    LoggerHelper.ShowCommunicationError(ex, "删除档案失败！");
                }
            }
            // Reached in every outcome, including exceptions.
            IsBusy = false;
        }


        /// <summary>
        /// 取消加密
        /// </summary>
        /// <param name="obj"></param>
        private void CancleEncryptionCommandExecute(object obj)
        {   //忘记密码取消加密
            // Only shows a message; nothing is sent to the server.
            ToolDialog.ShowInfo("取消加密");

        }
      

        /// <summary>
        /// 页码刷新
        /// </summary>
        /// <param name="currentPage">当前页</param>
        private void FlushPageData(int currentPage)
        {
            //计算需要分页数
            int PageCount = Convert.ToInt16(Math.Ceiling(TotalCount * 1.0 / (PageSize * 1.0)));
            //设置的PageButtonCount分页，在右侧最后一个分页的左边第一个位置下标
            int dotTwo = PageButtonCount - 2;
            //设置的PageButtonCount分页，在左侧最后一个分页的右边第一个位置下标
            int dotOne = PageCount - (PageButtonCount - 2) + 1;
            // The page count rounds up, so 100 archives at 8 per page give 13 pages. A new
            // collection is assigned so the setter notifies the view. With 0 archives there are no
            // pages and the list stays empty.
            PageInfoModelList = new ObservableCollection<PageInfoModel>();
            if (PageCount <= PageButtonCount)
            {   //总分页数小于固定PageButtonCount
                // Every page gets its own button when they all fit.
                for (int i = 1; i <= PageCount; i++)
                {
                    PageInfoModelList.Add(new PageInfoModel { Content = i.ToString(), IsChecked = (i == currentPage) });
                }
            }
            else if (currentPage <= dotTwo)
            {   //当前下标在左侧
                // Near the start the layout is pages 1 to dotTwo, an ellipsis that jumps to dotTwo
                // + 1, and the last page. With 9 buttons and 13 pages, page 3 gives 1 to 7, an
                // ellipsis to 8, and 13.
                for (int i = 1; i <= dotTwo; i++)
                {
                    PageInfoModelList.Add(new PageInfoModel { Content = i.ToString(), IsChecked = (i == currentPage) });
                }
                PageInfoModelList.Add(new PageInfoModel { Content = "...", HidePageIndex = dotTwo + 1, Type = 2 });
                // The current page is at most dotTwo here and there are more pages than buttons,
                // so this last-page button is never the current page and needs no checked state.
                PageInfoModelList.Add(new PageInfoModel { Content = PageCount.ToString() });
            }
            else if (currentPage >= dotOne)
            {   //当前下标在右侧
                // Near the end the layout is page 1, an ellipsis back to dotOne - 1, then dotOne
                // to the last page. With 9 buttons and 13 pages dotOne is 7, so page 10 gives 1,
                // an ellipsis to 6, and 7 to 13. The left branch is tested first, so a page equal
                // to both dotTwo and dotOne gets the left layout.
                PageInfoModelList.Add(new PageInfoModel { Content = "1" });
                PageInfoModelList.Add(new PageInfoModel { Content = "...", HidePageIndex = dotOne - 1, Type = 1 });
                for (int i = dotOne; i <= PageCount; i++)
                {
                    PageInfoModelList.Add(new PageInfoModel { Content = i.ToString(), IsChecked = (i == currentPage) });
                }
            }
            else
            {   //中间部分
                // In the middle, the current page is the leftmost of PageButtonCount - 4 numbered
                // buttons set between two ellipses. With 9 buttons and 20 pages, page 10 gives 1,
                // an ellipsis to 5, pages 10 to 14, an ellipsis to 15, and 20. The end buttons are
                // never the current page here, so they carry no checked state.
                int leftNum = currentPage;
                int rightNum = currentPage + (PageButtonCount - 4) - 1;
                PageInfoModelList.Add(new PageInfoModel { Content = "1" });
                PageInfoModelList.Add(new PageInfoModel { Content = "...", HidePageIndex = leftNum - (PageButtonCount - 4), Type = 1 });
                for (int i = leftNum; i <= rightNum; i++)
                {
                    PageInfoModelList.Add(new PageInfoModel { Content = i.ToString(), IsChecked = (i == currentPage) });
                }
                PageInfoModelList.Add(new PageInfoModel { Content = "...", HidePageIndex = rightNum + 1, Type = 2 });
                PageInfoModelList.Add(new PageInfoModel { Content = PageCount.ToString() });
            }
        }

        /// <summary>
        /// 获取任务列表
        /// </summary>
        private void GetSurveyArchiveListByPage()
        {
            IsBusy = true;
            // The server takes a zero-based page index, so page 1 is sent as 0. The busy flag is
            // cleared at the end of the completion handler.
            ProxyFactory.CreateAsyncProxy<List<SurveyArchiveDto>>().BeginInvoke(() =>
            {
                return RelationshipDepictProxy.Instance.GetSurveyArchiveList(currentPage - 1, PageSize);
            }, GetSurveyArchiveListComplated);
        }
        /// <summary>
        ///获取任务列表完成后执行
        /// </summary>
        private void GetSurveyArchiveListComplated(IAsyncResult ar, ProxyAsync<List<SurveyArchiveDto>>.AsyncTask fun)
        {
            try
            {
                List<SurveyArchiveDto> result = fun.EndInvoke(ar);
                ar.AsyncWaitHandle.Close();
                // The total count comes from the first row's RecordCount. An empty page steps
                // back one page, or on the first page sets TotalCount to 0.
                if (result.Count > 0)
                {
                    TotalCount = result[0].RecordCount;
                }
                else if (currentPage > 1)
                {
                    // For example, deleting the only archive on the last page leads here. The
                    // early return skips clearing the busy flag, which the repeated fetch sets
                    // again anyway.
                    currentPage--;
                    GetSurveyArchiveListByPage();
                    return;
                }
                else
                {
                    TotalCount = 0;
                }
                InvokeOnUIThread(() =>
                {
                    // Each server row becomes a card with its callbacks wired first and its
                    // context menu built afterwards. SetNullData is called again after filling
                    // because the setter ran while the new collection was still empty.
                    TaskInfoModelList = new ObservableCollection<TaskInfoModel>();
                    result.ForEach(s =>
                    {
                        var model = TaskInfoModel.MapToModel(s);
                        model.SetIsTopCommandExecute = SetIsTopCommandExecute;
                        model.ModifyTaskCommandExecute = ModifyTaskCommandExecute;
                        model.DeleteTaskCommandExecute = DeleteTaskCommandExecute;
                        model.CancleEncryptionCommandExecute = CancleEncryptionCommandExecute;

                        model.InitContextMenu();
                        TaskInfoModelList.Add(model);
                    });
                    SetNullData();
                    // Page buttons are rebuilt last, from the TotalCount stored above.
                    FlushPageData(currentPage);
                });
            }
            catch (Exception ex)
            {
                if (string.IsNullOrWhiteSpace(ex.Message))
                {
                    LoggerHelper.ShowCommunicationError(ex);
                }
                else
                {
                    LoggerHelper.ShowCommunicationError(ex, "加载调查档案失败！");
                }
            }
            IsBusy = false;
        }
        protected override void Dispose(bool disposing)
        {
            // Removes both constructor subscriptions. Otherwise, resizing the main window would
            // keep fetching pages for a view that is gone.
            SystemContext.MainWindow.SizeChanged -= MainWindow_SizeChanged;
            MessageEventBus.Instance.UnSubscribe(MessageTokens.RefreshurveyArchiveManage, RefreshurveyArchiveManage);
        }

        /// <summary>
        /// 打开添加调查档案窗口
        /// </summary>
        /// <param name="obj"></param>
        private void AddSurveyArchiveCommandExecute(object obj)
        {
            // Type 0 opens the archive window in create mode.
            NavigationService.OpenWindow<RsToolWindow>(new Uri("tortavio://AddArchiveManageViewModel?type=0"), (para) =>
            {
                var pm = para as AddArchiveManageViewModel;
                if (pm != null)
                {
                    pm.ConfirmComplated = model =>
                    {
                        if (model != null)
                        {
                            // A non-null result is the new archive. The list is reset to page 1 in
                            // the background, and the main content navigates to its diagram with
                            // its id and name in the query string.
                            ProxyFactory.CreateAsyncProxy<bool>().BeginInvoke(() =>
                            {
                                currentPage = 1;
                                GetSurveyArchiveListByPage();
                                return true;
                            });
                            Parent.NavigationService.Navigate(new Uri("tortavio://analysis/diagram?taskid=" + model.Id + "&taskname=" + model.Name), "FullContent");
                        }
                    };

                }
            });
        }
        /// <summary>
        /// 打开档案
        /// </summary>
        /// <param name="obj"></param>
        private void OpenArchiveCommandExecute(object obj)
        {
            TaskInfoModel model = obj as TaskInfoModel;
            if (model != null)
            {
                if (model.IsEncryption)
                {     //加密显示输入密码
                    // Only one card shows the inline password prompt at a time, and any password
                    // typed earlier is cleared.
                    TaskInfoModelList.ToList().ForEach(t =>
                    {
                        t.IsCheckingPassword = false;
                    });
                    model.IsCheckingPassword = true;
                    model.TempPassword = null;

                    return;
                }
                OpenArchive(model);
            }
        }
        /// <summary>
        /// 打开并修改档案打开时间
        /// </summary>
        /// <param name="model"></param>
        private void OpenArchive(TaskInfoModel model)
        {
            // Navigation does not wait for the open-time update; when the update succeeds, its
            // completion reloads page 1.
            ProxyFactory.CreateAsyncProxy<bool>().BeginInvoke(() =>
            {
                return RelationshipDepictProxy.Instance.UpdateOpenTime(model.Id);
            }, UpdateOpenTimeComplated);
            InvokeOnUIThread(() =>
            {
                Parent.NavigationService.Navigate(new Uri("tortavio://analysis/diagram?taskid=" + model.Id + "&taskname=" + model.Name), "FullContent");
            });
        }
        /// <summary>
        /// 修改档案打开时间完成
        /// </summary>
        /// <param name="ar"></param>
        /// <param name="fun"></param>
        private void UpdateOpenTimeComplated(IAsyncResult ar, ProxyAsync<bool>.AsyncTask fun)
        {
            try
            {
                bool result = fun.EndInvoke(ar);
                ar.AsyncWaitHandle.Close();
                // A false result changes nothing; only an exception is reported.
                if (result)
                {
                    ProxyFactory.CreateAsyncProxy<bool>().BeginInvoke(() =>
                    {
                        currentPage = 1;
                        GetSurveyArchiveListByPage();
                        return true;
                    });
                }
            }
            catch (Exception ex)
            {
                if (string.IsNullOrWhiteSpace(ex.Message))
                {
                    LoggerHelper.ShowCommunicationError(ex);
                }
                else
                {
                    LoggerHelper.ShowCommunicationError(ex, Name + "失败！");
                }
            }
        }


        /// <summary>
        /// 检测档案密码
        /// </summary>
        /// <param name="obj"></param>
        private void CheckPasswordCommandExecute(object obj)
        {
            CurrentTaskModel = obj as TaskInfoModel;
            // An empty password is rejected locally, without a server call.
            if (string.IsNullOrEmpty(CurrentTaskModel.TempPassword))
            {
                ToolDialog.ShowInfo("请输入档案密码！");
                return;
            }
            if (CurrentTaskModel != null)
            {
                // This try covers only starting the call; server errors arrive in
                // CheckPasswordComplated.
                try
                {
                    IsBusy = true;
                    ProxyFactory.CreateAsyncProxy<bool>().BeginInvoke(() =>
                    {   
                        return RelationshipDepictProxy.Instance.CheckPassword(CurrentTaskModel.Id, CurrentTaskModel.TempPassword);
                    }, CheckPasswordComplated);
                }
                catch (Exception ex)
                {
                    if (string.IsNullOrWhiteSpace(ex.Message))
                    {
                        LoggerHelper.ShowCommunicationError(ex);
                    }
                    else
                    {
                        LoggerHelper.ShowCommunicationError(ex, Name + "失败。");
                    }
                }
            }

        }
        private void CheckPasswordComplated(IAsyncResult ar, ProxyAsync<bool>.AsyncTask fun)
        {
            try
            {
                bool result = fun.EndInvoke(ar);
                ar.AsyncWaitHandle.Close();
                // On a match the prompt is hidden and the archive opened. OpenArchive moves its
                // navigation to the UI thread itself.
                if (result)
                {            //密码匹配打开档案
                    CurrentTaskModel.IsCheckingPassword = false;
                    OpenArchive(CurrentTaskModel);
                }
                else
                {
                    InvokeOnUIThread(() =>
                    {
                        ToolDialog.ShowInfo("密码不正确！");
                    });
                }
            }
            catch (Exception ex)
            {
                if (string.IsNullOrWhiteSpace(ex.Message))
                {
                    LoggerHelper.ShowCommunicationError(ex);
                }
                else
                {
                    LoggerHelper.ShowCommunicationError(ex, Name + "失败！");
                }
            }
            // Cleared in every outcome, including a wrong password.
            IsBusy = false;
        }

        /// <summary>
        /// 忘记密码
        /// </summary>
        /// <param name="obj"></param>
        private void ForgetPasswordCommandExecute(object obj)
        {
            CurrentTaskModel = obj as TaskInfoModel;
            if (CurrentTaskModel != null)
            {
                // The reset window gets the card but no callback, so nothing on this page reacts
                // to a reset.
                NavigationService.OpenWindow<RsToolWindow>(new Uri("tortavio://ResetPasswordViewModel?type=0"), null, CurrentTaskModel);
            }
        }
        /// <summary>
        /// 取消显示输入密码
        /// </summary>
        /// <param name="obj"></param>
        private void CloseCheckPasswordCommandExecute(object obj)
        {
            CurrentTaskModel = obj as TaskInfoModel;
            if (CurrentTaskModel != null)
            {
                // Hides the inline prompt; any typed password stays in TempPassword until the
                // prompt is opened again.
                CurrentTaskModel.IsCheckingPassword = false;
            }
        }

    }
}
