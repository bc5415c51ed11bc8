/*
 * Drives the community home page, which lists shared diagrams with filters, search, sorting,
 * paging, likes, previews and an action that saves a diagram as a new case. InitData fetches the
 * share-permission, category and industry lists on a background task and fills the filter
 * collections on the UI thread. When that succeeds it triggers the first search. Every filter or
 * search change edits the shared requestDto and calls ToSearchDiagram, which clears the grid and
 * reloads it through ToAddDiagram; FlushPageData then rebuilds the page bar from TotalCount. A
 * PreviewDiagramViewModel obtained at construction shares this class's like, apply and close
 * handlers.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Miverio.IA.LogService.LogLocal;
using Miverio.IA.WebApiClient;
using RelationshipDepict.Community.Model;
using RelationshipDepict.Community.Utils;
using RelationshipDepict.Diagram;
using RelationshipDepict.Dto.Community;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Telerik.Windows.Controls;

namespace RelationshipDepict.Community.View
{
    [RegisterViewModelUrl(typeof(CommunityHomeView), "CommunityHomeViewModel", true)]
    public class CommunityHomeViewModel : HViewModelBase
    {
        /// <summary>
        /// Body scroller handed over by HomeLoadedCommand; ToSearchDiagram scrolls it to the top on
        /// each new query and skips that step while it is still null.
        /// </summary>
        ScrollViewer svBody;
        PreviewDiagramViewModel previewDiagramVM;
        /// <summary>
        /// Number of slots in the page bar, "..." entries included; FlushPageData derives all of
        /// its window bounds from this value.
        /// </summary>
        private int PageButtonCount { get; set; } = 9;

        public CommunityHomeViewModel()
        {
            this.ClearSearchTextCommand = new DelegateCommand(ClearSearchTextCommandExecute);
            this.SearchCommand = new HCommand(SearchCommandExecute, "图谱社区 主页 【搜索】");
            this.RootCateGoryChangedCommand = new DelegateCommand(RootCateGoryChangedCommandExecute);
            this.FirstCateGoryChangedCommand = new DelegateCommand(FirstCateGoryChangedCommandExecute);
            this.SecondCateGoryChangedCommand = new DelegateCommand(SecondCateGoryChangedCommandExecute);
            this.SharePowerChangedCommand = new DelegateCommand(SharePowerChangedCommandExecute);
            this.SortChangedCommand = new DelegateCommand(SortChangedCommandExecute);
            this.HomeLoadedCommand = new DelegateCommand(HomeLoadedCommandExecute);
            this.ReflashCommand = new DelegateCommand(ReflashCommandExecute);
            this.PreviewDiagramCommand = new HCommand(PreviewDiagramCommandExecute, "图谱社区 主页 【查看详情】");
            this.LaudDiagramCommand = new DelegateCommand(LaudDiagramCommandExecute);
            this.ChangePageCommand = new DelegateCommand(ChangePageCommandExecute);
            this.ApplyDiagramCommand = new DelegateCommand(ApplyDiagramCommandExecute);
            // Resolves the preview view model through navigation and wires its close, like and
            // apply commands to this class's handlers, so a like or apply made in the preview
            // updates the same DiagramModel shown in the grid.
            NavigationService.Navigate(new Uri("tortavio://PreviewDiagramViewModel"), obj =>
            {
                PreviewDiagramVM = obj as PreviewDiagramViewModel;
                PreviewDiagramVM.ClosePreviewCommand = new DelegateCommand(ClosePreviewCommandExecute);
                PreviewDiagramVM.LaudDiagramCommand = new DelegateCommand(LaudDiagramCommandExecute);
                PreviewDiagramVM.ApplyDiagramCommand = ApplyDiagramCommand;
            }, null);
        }

        #region 属性定义

        /// <summary>
        /// Preview panel model; PreviewDiagramCommandExecute loads the clicked diagram into it
        /// before showing it.
        /// </summary>
        public PreviewDiagramViewModel PreviewDiagramVM
        {
            get
            {
                return previewDiagramVM;
            }

            set
            {
                previewDiagramVM = value;
                OnPropertyChanged("PreviewDiagramVM");
            }
        }

        /// <summary>
        /// Shows or hides the preview overlay; it is set to Visible only after the glance request
        /// succeeds, and ClosePreviewCommandExecute sets it back to Collapsed.
        /// </summary>
        public Visibility ShowPreviewView
        {
            get
            {
                return showPreviewView;
            }

            set
            {
                showPreviewView = value;
                OnPropertyChanged("ShowPreviewView");
            }
        }

        /// <summary>
        /// Column count of the diagram panel, 5 by default; UpdateShowColumsToList rounds the page
        /// size down to a multiple of it.
        /// </summary>
        public int PanelColums
        {
            get
            {
                return panelColums;
            }

            set
            {
                panelColums = value;
                OnPropertyChanged("PanelColums");
            }
        }

        public Visibility SearchVsblt
        {
            get
            {
                return _SearchVsblt;
            }

            set
            {
                _SearchVsblt = value;
                OnPropertyChanged("SearchVsblt");
            }
        }

        /// <summary>
        /// Reset to true by ReflashCommandExecute; nothing else in this class reads or writes it.
        /// </summary>
        public bool IsSotrTime
        {
            get
            {
                return _IsSotrTime;
            }

            set
            {
                _IsSotrTime = value;
                OnPropertyChanged("IsSotrTime");
            }
        }

        private string _searchText;

        public string SearchText
        {
            get { return _searchText; }

            set
            {
                _searchText = value;
                OnPropertyChanged(() => SearchText);
            }
        }

        /// <summary>
        /// Holds the search key that was actually submitted, so it changes only when a search or a
        /// clear runs, not while SearchText is being typed.
        /// </summary>
        private string highlightText;

        public string HighlightText
        {
            get { return highlightText; }

            set
            {
                highlightText = value;
                OnPropertyChanged("HighlightText");
            }
        }

        /// <summary>
        /// Text form of the page that FlushPageData last drew.
        /// </summary>
        private string currentPageText;

        public string CurrentPageText
        {
            get { return currentPageText; }

            set
            {
                currentPageText = value;
                OnPropertyChanged("CurrentPageText");
            }
        }

        /// <summary>
        /// 分享权限列表
        /// </summary>
        List<CommunitySharePowerDto> SharePowerDtoList = new List<CommunitySharePowerDto>();

        /// <summary>
        /// Share-permission filter options; InitData puts a "全部" entry with Guid.Empty as its Id
        /// first, and SharePowerChangedCommandExecute maps that Id back to an empty filter.
        /// </summary>
        private ObservableCollection<CategoryModel> sharePowerList = new ObservableCollection<CategoryModel>();

        public ObservableCollection<CategoryModel> SharePowerList
        {
            get { return sharePowerList; }

            set
            {
                sharePowerList = value;
                OnPropertyChanged("SharePowerList");
            }
        }

        private ObservableCollection<CategoryModel> _rootCateGoryList = new ObservableCollection<CategoryModel>();

        public ObservableCollection<CategoryModel> RootCateGoryList
        {
            get { return _rootCateGoryList; }

            set
            {
                _rootCateGoryList = value;
                OnPropertyChanged(() => RootCateGoryList);
            }
        }

        /// <summary>
        /// First-level industry filters, each carrying its child industries in Childs so that
        /// FirstCateGoryChangedCommandExecute can fill the second level without a request.
        /// </summary>
        private ObservableCollection<CategoryModel> _firstCateGoryList = new ObservableCollection<CategoryModel>();

        public ObservableCollection<CategoryModel> FirstCateGoryList
        {
            get { return _firstCateGoryList; }

            set
            {
                _firstCateGoryList = value;
                OnPropertyChanged(() => FirstCateGoryList);
            }
        }

        /// <summary>
        /// Second-level industry filters; set to null when the chosen first-level industry has no
        /// children, when "all" is chosen at the first level, and on refresh.
        /// </summary>
        private ObservableCollection<CategoryModel> _secondCateGoryList;

        public ObservableCollection<CategoryModel> SecondCateGoryList
        {
            get { return _secondCateGoryList; }

            set
            {
                _secondCateGoryList = value;
                OnPropertyChanged(() => SecondCateGoryList);
            }
        }

        /// <summary>
        /// Cards shown in the grid; cleared for each new query and filled on the UI thread from the
        /// diagram response.
        /// </summary>
        private ObservableCollection<DiagramModel> shareDiagramList = new ObservableCollection<DiagramModel>();

        public ObservableCollection<DiagramModel> ShareDiagramList
        {
            get { return shareDiagramList; }

            set
            {
                shareDiagramList = value;
                OnPropertyChanged("ShareDiagramList");
            }
        }

        private bool firstAllChecked;
        /// <summary>
        /// 一级分类全部选中
        /// </summary>
        public bool FirstAllChecked
        {
            get { return firstAllChecked; }

            set
            {
                firstAllChecked = value;
                OnPropertyChanged("FirstAllChecked");
            }
        }

        private bool secondAllChecked;

        /// <summary>
        /// 二级分类全部选中
        /// </summary>
        public bool SecondAllChecked
        {
            get { return secondAllChecked; }

            set
            {
                secondAllChecked = value;
                OnPropertyChanged("SecondAllChecked");
            }
        }

        /// <summary>
        /// True while the "all" toggle of the root categories is selected;
        /// RootCateGoryChangedCommandExecute sets it false when a single category is picked.
        /// </summary>
        private bool rootAllChecked;

        public bool RootAllChecked
        {
            get { return rootAllChecked; }

            set
            {
                rootAllChecked = value;
                OnPropertyChanged("RootAllChecked");
            }
        }

        /// <summary>
        /// Page-bar entries; FlushPageData replaces the whole collection rather than editing it,
        /// and a fresh query clears it until the new bar is built.
        /// </summary>
        private ObservableCollection<PageInfoModel> _PageInfoModelList = new ObservableCollection<PageInfoModel>();

        public ObservableCollection<PageInfoModel> PageInfoModelList
        {
            get { return _PageInfoModelList; }

            set
            {
                _PageInfoModelList = value;
                OnPropertyChanged("PageInfoModelList");
            }
        }

        /// <summary>
        /// Hidden on page 1 by FlushPageData.
        /// </summary>
        private Visibility previousVisibility;

        public Visibility PreviousVisibility
        {
            get { return previousVisibility; }

            set
            {
                previousVisibility = value;
                OnPropertyChanged("PreviousVisibility");
            }
        }

        /// <summary>
        /// Hidden by FlushPageData on the last page or when there are no pages.
        /// </summary>
        private Visibility nextVisibility;

        public Visibility NextVisibility
        {
            get { return nextVisibility; }

            set
            {
                nextVisibility = value;
                OnPropertyChanged("NextVisibility");
            }
        }
        #endregion

        #region 命令集

        public DelegateCommand ClearSearchTextCommand { get; set; }

        public ICommand SearchCommand { get; set; }

        /// <summary>
        /// Accepts a PageInfoModel from the page bar, the string "Next" (any other string steps
        /// back a page) or a TextBox holding a typed page number.
        /// </summary>
        public DelegateCommand ChangePageCommand { get; set; }


        public DelegateCommand ReflashCommand { get; set; }

        /// <summary>
        /// Accepts a CategoryModel for a single category or the ToggleButton of the "all" entry;
        /// the other category commands follow the same pattern.
        /// </summary>
        public DelegateCommand RootCateGoryChangedCommand { get; set; }

        public DelegateCommand FirstCateGoryChangedCommand { get; set; }

        public DelegateCommand SecondCateGoryChangedCommand { get; set; }

        public DelegateCommand SharePowerChangedCommand { get; set; }

        public DelegateCommand SortChangedCommand { get; set; }

        public DelegateCommand HomeLoadedCommand { get; set; }

        public DelegateCommand LaudDiagramCommand { get; set; }

        public ICommand PreviewDiagramCommand { get; set; }

        /// <summary>
        /// 使用图谱：下载其数据包，存为一个新案件
        /// </summary>
        public DelegateCommand ApplyDiagramCommand { get; set; }

        #endregion

        /// <summary>
        /// 请求数据体
        /// </summary>
        public SearchRequestDto requestDto = new SearchRequestDto();

        /// <summary>
        /// 单页数量
        /// </summary>
        public int pageSize = 30;

        /// <summary>
        /// Preview overlay starts hidden.
        /// </summary>
        Visibility showPreviewView = Visibility.Collapsed;

        int panelColums = 5;

        Visibility _SearchVsblt = Visibility.Collapsed; // 搜索Loading指示控件的显示

        /// <summary>
        /// Backing value of IsSotrTime; it starts true.
        /// </summary>
        bool _IsSotrTime = true;

        /// <summary>
        /// 生成图谱列表数据
        /// </summary>
        public override void InitParm(Dictionary<string, object> param = null)
        {
            // Ignores param; every navigation to this page reloads the filter lists and then the
            // diagrams.
            InitData();
        }

        /// <summary>
        /// 加载所有图谱
        /// </summary>
        private void InitData()
        {
            // Clears the filter lists and marks both "all" toggles before the fetch, so the view
            // shows no stale options while loading.
            IsBusy = true;
            BusyContent = "正在加载数据，请耐心等待";
            // Copies the current page size into the request; ReflashCommandExecute replaces
            // requestDto with a new object, so this line puts the size back on it.
            requestDto.PageSize = pageSize;
            SharePowerList.Clear();
            RootCateGoryList.Clear();
            FirstCateGoryList.Clear();
            RootAllChecked = true;
            FirstAllChecked = true;
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // 查询发布权限
                    SharePowerDtoList = WebApiClient.Post<List<CommunitySharePowerDto>>("Community/api/services/app/PublishAuth/WPFQueryAll", null, null);

                    // 查询分类
                    List<CommunityCategoryDto> rCategoryList = WebApiClient.Post<List<CommunityCategoryDto>>("Community/api/services/app/ModuleCategroy/WPFQueryAll", null, null);

                    // Industries come as a two-level tree: each entry's childrens become the
                    // Childs of its CategoryModel below.
                    List<CommunityIndustryDto> rIndustryList = WebApiClient.Post<List<CommunityIndustryDto>>("Community/api/services/app/Industries/WPFQueryAll", null, null);

                    // The three lists are read on the worker thread but the bound collections are
                    // only changed inside this UI-thread callback.
                    BeginInvokeOnUIThread(() =>
                    {
                        // The "全部" entry is added only when the permission list came back, so a
                        // null response leaves the share filter empty.
                        if (SharePowerDtoList != null)
                        {
                            SharePowerList.Add(new CategoryModel() { Id = Guid.Empty.ToString(), Name = "全部", IsCheckedShow = true });
                            foreach (CommunitySharePowerDto item in SharePowerDtoList)
                            {
                                SharePowerList.Add(new CategoryModel()
                                {
                                    Id = item.publishAuthId,
                                    Name = item.publishAuthName
                                });
                            }
                        }
                        if (rCategoryList != null)
                        {
                            foreach (CommunityCategoryDto type in rCategoryList)
                            {
                                RootCateGoryList.Add(new CategoryModel()
                                {
                                    Id = type.categoryId,
                                    Name = type.categoryName
                                });
                            }
                        }
                        if (rIndustryList != null)
                        {
                            foreach (CommunityIndustryDto item in rIndustryList)
                            {
                                var CategoryModel = new CategoryModel();
                                CategoryModel.Id = item.id;
                                CategoryModel.Name = item.industriesName;
                                if (item.childrens != null)
                                {
                                    CategoryModel.Childs = new List<CategoryModel>();
                                    foreach (var itemChild in item.childrens)
                                    {
                                        CategoryModel.Childs.Add(new CategoryModel()
                                        {
                                            Id = itemChild.id,
                                            Name = itemChild.industriesName
                                        });
                                    }
                                }
                                FirstCateGoryList.Add(CategoryModel);
                            }
                        }
                    });
                    // Clearing BusyContent marks success; the continuation below starts the first
                    // search only when it is blank.
                    IsBusy = false;
                    BusyContent = string.Empty;
                }
                catch (Exception ex)
                {
                    // Keeps an error message in BusyContent, which also stops the continuation
                    // from searching; the 3 second sleep holds the message on the busy overlay
                    // before IsBusy is cleared.
                    BusyContent = "网络请求超时，请检查网络后点击右上角刷新重新获取列表。";
                    ExceptionHelper.CatchAndLog(ex);
                    System.Threading.Thread.Sleep(3000);
                    IsBusy = false;
                }
            }).ContinueWith((T) =>
            {
                // Runs after the load whether it succeeded or failed, and searches only if the
                // success branch emptied BusyContent.
                if (string.IsNullOrWhiteSpace(BusyContent))
                {
                    BeginInvokeOnUIThread(() =>
                    {
                        ToSearchDiagram();
                    });
                }
            });
        }

        /// <summary>
        /// 查询图谱
        /// </summary>
        /// <param name="chenged">重载查询条件，构架分页</param>
        public void ToSearchDiagram(bool chenged = true)
        {
            // A true argument means the filters or search key changed, so the result starts over
            // at page 1; paging calls pass false to keep the page they have just set.
            if (chenged)
            {
                requestDto.PageIndex = 1;
            }
            SearchVsblt = Visibility.Collapsed;
            svBody?.ScrollToTop();
            // Forces a garbage collection before the previous page's cards are dropped and
            // replaced.
            GC.Collect();
            IsBusy = true;
            BusyContent = "正在加载数据，请耐心等待";
            // Passes false so ToAddDiagram clears the grid, page bar and TotalCount before
            // loading.
            ToAddDiagram(false);
        }

        /// <summary>
        /// 分页查询
        /// </summary>
        /// <param name="isAdd">是否头部查询</param>
        public void ToAddDiagram(bool isAdd = true)
        {
            // With isAdd true the small loading indicator is shown and the existing cards are
            // kept, so the new items are appended; with false the grid is emptied first.
            if (isAdd)
            {
                SearchVsblt = Visibility.Visible;
            }
            else
            {
                ShareDiagramList.Clear();
                PageInfoModelList.Clear();
                TotalCount = 0;
            }
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // 查询发布权限
                    SharePowerDtoList = WebApiClient.Post<List<CommunitySharePowerDto>>("Community/api/services/app/PublishAuth/WPFQueryAll", null, null);
                    // 查询图谱
                    CommunityDiagramResponse rDiagramList = WebApiClient.Post<CommunityDiagramResponse>("Community/api/services/app/Diagrams/WPFQueryDiagrams", null, requestDto);
                    // An empty or null response leaves the grid empty and TotalCount at whatever
                    // it held, which is 0 after a fresh query, so the page bar then shows no
                    // pages.
                    if (rDiagramList != null && rDiagramList.Items != null && rDiagramList.Items.Count > 0)
                    {
                        TotalCount = rDiagramList.Total;

                        #region 是否点赞
                        List<string> diagramsId = new List<string>();
                        // Like status is requested only when a token exists; without one
                        // diagramsId stays empty and every card gets IsLaud false.
                        if (!string.IsNullOrWhiteSpace(SystemContext.User.AccessToken))
                        {
                            foreach (var item in rDiagramList.Items)
                            {
                                diagramsId.Add(item.DiagramId);
                            }
                            Dictionary<string, string> headers = new Dictionary<string, string>();
                            headers.Add("Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken));
                            Dictionary<string, object> valDicLaud = new Dictionary<string, object>();
                            valDicLaud.Add("diagramsId", diagramsId);
                            // diagramsId is reused: after the ids are sent it is replaced by a
                            // list holding only the diagrams whose Status is 1 in the response.
                            diagramsId = new List<string>();
                            // A failure here is only logged, so the cards still load, all shown as
                            // not liked.
                            try
                            {
                                List<UserLikeDiagramDto> userLikedDiagramDto = WebApiClient.Post<List<UserLikeDiagramDto>>("Community/api/services/app/Diagrams/WPFQueryDiagramsDoLike", null, valDicLaud, headers);
                                if (userLikedDiagramDto != null)
                                {
                                    foreach (UserLikeDiagramDto item in userLikedDiagramDto)
                                    {
                                        if (item.Status == 1)
                                        {
                                            diagramsId.Add(item.DiagramId);
                                        }
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                LogLocalFactory.LogInfo("加载人员点赞异常：" + ex.Message);
                            }
                        }
                        #endregion

                        #region 下载头像
                        try
                        {
                            // Each distinct non-blank avatar path is processed once through
                            // PreviewDiagramViewModel.AnalysisAvatarPath before the cards are
                            // built; any error stops the remaining avatars but not the list.
                            foreach (var itemPath in rDiagramList.Items.Select(t => t.Avatar).Distinct().ToList())
                            {
                                if (!string.IsNullOrWhiteSpace(itemPath))
                                {
                                    PreviewDiagramViewModel.AnalysisAvatarPath(itemPath);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            LogLocalFactory.LogInfo("人员头像下载异常:" + ex.Message);
                        }
                        #endregion

                        BeginInvokeOnUIThread(() =>
                        {
                            foreach (var item in rDiagramList.Items)
                            {
                                ShareDiagramList.Add(new DiagramModel()
                                {
                                    Id = item.DiagramId,
                                    Title = item.Title,
                                    Description = item.Description,
                                    Browse = item.TotalGlanceCount,
                                    Laud = item.TotalDoLikeCount,
                                    UseNum = item.TotalUseCount,
                                    NickName = item.NickName,
                                    Avatar = item.Avatar,
                                    Power = SharePowerDtoList?.FirstOrDefault(T => T.publishAuthId == item.PublishAuth)?.publishAuthName,
                                    ImgPath = item.CoverImageUrl,
                                    ClientModuleCategory = item.ClientModuleCategory,
                                    ImgTag = item.coverImageTag,
                                    ZipPath = item.DataZipUrl,
                                    IsLaud = diagramsId.Any(T => T == item.DiagramId),
                                });
                            }
                        });
                    }
                }
                catch (Exception ex)
                {
                    // On failure IsBusy is cleared after the 3 second message, and the
                    // continuation then skips the page-bar rebuild.
                    BusyContent = "网络请求超时，请检查网络后点击右上角刷新重新获取列表。";
                    ExceptionHelper.CatchAndLog(ex);
                    System.Threading.Thread.Sleep(3000);
                    IsBusy = false;
                }
            }).ContinueWith((T) =>
            {
                // The page bar is rebuilt only while IsBusy is true, which ToSearchDiagram sets; a
                // failed request has already cleared it.
                if (IsBusy)
                {
                    if (isAdd)
                    {
                        SearchVsblt = Visibility.Collapsed;
                    }
                    else
                    {
                        IsBusy = false;
                    }
                    // Copies the page index into a local before queuing the UI callback, so the
                    // bar is drawn for the value read at this point.
                    int pageIndex = requestDto.PageIndex;
                    BeginInvokeOnUIThread(() =>
                    {
                        FlushPageData(pageIndex);
                    });
                }
            });
        }

        private void ClearSearchTextCommandExecute(object obj)
        {
            // Empties the text, the request key and the highlight together, then reloads from page
            // 1 with no search filter.
            SearchText = string.Empty;
            requestDto.SearchKey = SearchText;
            HighlightText = requestDto.SearchKey;
            ToSearchDiagram();
        }

        private void SearchCommandExecute(object obj)
        {
            // The key is copied into the request only here, so editing SearchText alone does not
            // change the query.
            requestDto.SearchKey = SearchText;
            HighlightText = requestDto.SearchKey;
            ToSearchDiagram();
        }

        private void ReflashCommandExecute(object obj)
        {
            // Ignored while a load is running.
            if (!IsBusy)
            {
                SecondCateGoryList = null;
                HighlightText = string.Empty;
                SearchText = string.Empty;
                IsSotrTime = true;
                // A new request object drops the category, industry, permission, sort, search and
                // paging values; InitData then sets the page size again and reloads everything.
                requestDto = new SearchRequestDto();
                InitData();
            }
        }

        /// <summary>
        /// Records a view on the server first; only a true reply increments Browse locally and
        /// opens the preview, so a false reply leaves the panel closed and the count unchanged.
        /// </summary>
        private void PreviewDiagramCommandExecute(object obj)
        {
            if (obj is DiagramModel diagram)
            {
                try
                {
                    Dictionary<string, string> headers = new Dictionary<string, string>();
                    // The token header is optional here, so guests can still open a preview.
                    if (!string.IsNullOrWhiteSpace(SystemContext.User.AccessToken))
                    {
                        headers.Add("Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken));
                    }
                    Dictionary<string, object> valDicLaud = new Dictionary<string, object>();
                    valDicLaud.Add("diagramId", diagram.Id);
                    if (WebApiClient.Post<bool>("Community/api/services/app/Diagrams/DiagramGlance", valDicLaud, null, headers))
                    {
                        diagram.Browse += 1;

                        ShowPreviewView = Visibility.Visible;
                        PreviewDiagramVM.PreviewDiagramModel = diagram;
                        previewDiagramVM.ToPreviewDiagram();
                    }
                }
                catch (Exception ex)
                {
                    // Uses the busy overlay to show the error for 3 seconds, cleared from a
                    // background task so the command returns at once.
                    IsBusy = true;
                    BusyContent = "网络请求超时，请检查网络后点击右上角刷新重新获取列表。";
                    ExceptionHelper.CatchAndLog(ex);
                    Task.Factory.StartNew(() =>
                    {
                        System.Threading.Thread.Sleep(3000);
                        IsBusy = false;
                    });
                }
            }
        }

        /// <summary>
        /// Shared by the grid and, through the constructor wiring, by the preview panel.
        /// </summary>
        private void LaudDiagramCommandExecute(object obj)
        {
            if (obj is DiagramModel diagram)
            {
                // GetUserId opens the login window when there is no token and returns an empty
                // string if there is still none, which ends the like attempt.
                if (string.IsNullOrWhiteSpace(GetUserId()))
                {
                    return;
                }
                try
                {
                    Dictionary<string, string> headers = new Dictionary<string, string>();
                    headers.Add("Authorization", AuthenticationHeader.CreateAuthenticationHeader(SystemContext.User.AccessToken));
                    Dictionary<string, object> valDicLaud = new Dictionary<string, object>();
                    valDicLaud.Add("diagramId", diagram.Id);
                    // The reply is not read; the card is toggled locally after the call returns,
                    // for example IsLaud false with Laud 5 becomes IsLaud true with Laud 6, and
                    // liking again returns it to false and 5.
                    WebApiClient.Post<Object>("Community/api/services/app/Diagrams/DiagramDoLike", valDicLaud, null, headers);

                    if (diagram.IsLaud)
                    {
                        diagram.IsLaud = !diagram.IsLaud;
                        diagram.Laud = diagram.Laud - 1;
                    }
                    else
                    {
                        diagram.IsLaud = !diagram.IsLaud;
                        diagram.Laud = diagram.Laud + 1;
                    }
                }
                catch (Exception ex)
                {
                    // An exception is logged and leaves IsLaud and Laud unchanged.
                    ExceptionHelper.CatchAndLog(ex);
                }
            }
        }

        /// <summary>
        /// 下载图谱的数据包（网站记一次使用），解开后由服务存为新案件，再通知案件列表刷新
        /// </summary>
        private void ApplyDiagramCommandExecute(object obj)
        {
            // Diagrams without a package URL are ignored.
            if (obj is DiagramModel diagram && !string.IsNullOrWhiteSpace(diagram.ZipPath))
            {
                IsBusy = true;
                BusyContent = "正在把图谱存为新案件，请稍后";
                // Download and import run on a background task; the finally block clears the busy
                // overlay whether the import succeeds or fails.
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        byte[] data;
                        using (var client = new System.Net.WebClient())
                        {
                            data = client.DownloadData(diagram.ZipPath);
                        }
                        // The downloaded bytes are turned into an import object by
                        // CommunityExport.ImportCommunityFile and passed to the relationship
                        // service.
                        RelationshipServiceProxy.Instance.CommunityImportSurveyArchive(new CommunityExport().ImportCommunityFile(data));
                        // The use count on the card is raised only after the import call returns
                        // without error.
                        diagram.UseNum += 1;
                        // With no archive id as its argument, the case list reloads its first page, where the new case shows.
                        MessageEventBus.Instance.Publish(MessageTokens.RefreshurveyArchiveManage, this, new MessageEventArgs());
                    }
                    catch (Exception ex)
                    {
                        // Failures are shown to the user with the message "使用图谱失败。"; UseNum stays
                        // unchanged then.
                        ExceptionHelper.Show(ex, "使用图谱失败。");
                    }
                    finally
                    {
                        IsBusy = false;
                    }
                });
            }
        }

        private void ClosePreviewCommandExecute(object obj)
        {
            ShowPreviewView = Visibility.Collapsed;
        }

        private string GetUserId()
        {
            // Checks the token twice: if it is blank the login window is opened, and the token is
            // read again afterwards; a still-blank token yields an empty string, otherwise the
            // user id is returned.
            AppUserInfo user = SystemContext.User;
            if (string.IsNullOrWhiteSpace(user.AccessToken))
            {
                SystemContext.MainViewModel?.NavigationService.OpenWindow<RsMessageWindow>(new Uri("tortavio://UserLoginViewModel"));
            }
            if (string.IsNullOrWhiteSpace(user.AccessToken))
            {
                return "";
            }
            else
            {
                return SystemContext.User.UserID;
            }
        }

        private void RootCateGoryChangedCommandExecute(object obj)
        {
            if (obj is CategoryModel category)
            {
                // Only one root category is marked at a time: all marks are cleared, then the
                // chosen one is set and its Id becomes the query's category.
                RootAllChecked = false;
                foreach (CategoryModel item in RootCateGoryList)
                {
                    item.IsCheckedShow = false;
                }
                category.IsCheckedShow = true;
                requestDto.Category = category.Id;
                ToSearchDiagram();
            }
            // The ToggleButton is the "all" entry; it clears the category filter and reloads.
            if (obj is ToggleButton)
            {
                foreach (CategoryModel item in RootCateGoryList)
                {
                    item.IsCheckedShow = false;
                }
                RootAllChecked = true;
                requestDto.Category = string.Empty;
                ToSearchDiagram();
            }
        }

        private void FirstCateGoryChangedCommandExecute(object obj)
        {
            if (obj is CategoryModel category)
            {
                FirstAllChecked = false;
                foreach (CategoryModel item in FirstCateGoryList)
                {
                    item.IsCheckedShow = false;
                }
                category.IsCheckedShow = true;
                // Choosing a first-level industry also clears any second-level filter, because the
                // child list belongs to the previous parent.
                requestDto.Industry = category.Id;
                requestDto.IndustryChild = string.Empty;
                // The search is started before the second-level list is rebuilt; the list is
                // filled from category.Childs, with no request.
                ToSearchDiagram();
                if (category.Childs != null && category.Childs.Count > 0)
                {
                    SecondCateGoryList = new ObservableCollection<CategoryModel>();
                    foreach (var item in category.Childs)
                    {
                        SecondCateGoryList.Add(item);
                    }
                    SecondAllChecked = true;
                }
                else
                {
                    SecondCateGoryList = null;
                }
            }
            if (obj is ToggleButton)
            {
                foreach (CategoryModel item in FirstCateGoryList)
                {
                    item.IsCheckedShow = false;
                }
                FirstAllChecked = true;
                // "All" at the first level removes the second-level list and both industry
                // filters.
                SecondCateGoryList = null;
                requestDto.Industry = string.Empty;
                requestDto.IndustryChild = string.Empty;
                ToSearchDiagram();
            }
        }

        private void SecondCateGoryChangedCommandExecute(object obj)
        {
            if (obj is CategoryModel category)
            {
                SecondAllChecked = false;
                foreach (CategoryModel item in SecondCateGoryList)
                {
                    item.IsCheckedShow = false;
                }
                category.IsCheckedShow = true;
                // A second-level choice keeps the first-level Industry and adds the child Id as
                // IndustryChild.
                requestDto.IndustryChild = category.Id;
                ToSearchDiagram();
            }
            if (obj is ToggleButton)
            {
                foreach (CategoryModel item in SecondCateGoryList)
                {
                    item.IsCheckedShow = false;
                }
                SecondAllChecked = true;
                requestDto.IndustryChild = string.Empty;
                ToSearchDiagram();
            }
        }

        private void SharePowerChangedCommandExecute(object obj)
        {
            if (obj is CategoryModel category)
            {
                foreach (CategoryModel item in SharePowerList)
                {
                    item.IsCheckedShow = false;
                }
                category.IsCheckedShow = true;
                // The "全部" entry's Guid.Empty Id is sent as an empty string, which removes the
                // permission filter.
                requestDto.SharePower = category.Id == Guid.Empty.ToString() ? string.Empty : category.Id;
                ToSearchDiagram();
            }
        }

        private void SortChangedCommandExecute(object obj)
        {
            // The parameter is the sort option index: 0 sorts by CreateTime, any other number by
            // TotalGlanceCount; it writes the field of the first sort setting and ignores values
            // that are not numbers.
            if (obj != null && int.TryParse(obj.ToString(), out int index))
            {
                if (index == 0)
                {
                    requestDto.SortSettings[0].Filed = "CreateTime";
                }
                else
                {
                    requestDto.SortSettings[0].Filed = "TotalGlanceCount";
                }
                ToSearchDiagram();
            }
        }

        private void HomeLoadedCommandExecute(object obj)
        {
            if (obj is ScrollViewer sv)
            {
                svBody = sv;
            }
        }

        private void ChangePageCommandExecute(object obj)
        {
            if (obj is PageInfoModel page)
            {
                // Number entries carry the page in Content; entries whose Type is not 0 ("..."
                // jumps) carry their target in HidePageIndex.
                if (page.Type == 0)
                {
                    requestDto.PageIndex = int.Parse(page.Content);
                }
                else
                {
                    requestDto.PageIndex = page.HidePageIndex;
                }
                ToSearchDiagram(false);
            }
            if (obj is string pageType)
            {
                if (pageType == "Next")
                {
                    // Page count is total over page size rounded up, for example 95 items at 30
                    // per page gives 4, so "Next" stops moving on page 4.
                    int PageCount = Convert.ToInt16(Math.Ceiling(TotalCount * 1.0 / (requestDto.PageSize) * 1.0));
                    if (requestDto.PageIndex < PageCount)
                    {
                        requestDto.PageIndex += 1;
                        ToSearchDiagram(false);
                    }
                }
                else
                {
                    // Any string other than "Next" steps back, and it does nothing on page 1.
                    if (requestDto.PageIndex > 1)
                    {
                        requestDto.PageIndex -= 1;
                        ToSearchDiagram(false);
                    }
                }
            }

            if (obj is TextBox textBox)
            {
                if (int.TryParse(textBox.Text, out int index))
                {
                    int PageCount = Convert.ToInt16(Math.Ceiling(TotalCount * 1.0 / (requestDto.PageSize) * 1.0));
                    // A typed page outside 1..PageCount, such as 5 when there are 4 pages, or text
                    // that is not a number, is ignored.
                    if (index > 0 && index <= PageCount)
                    {
                        requestDto.PageIndex = index;
                        ToSearchDiagram(false);
                    }
                }
            }
        }

        /// <summary>
        /// Total matches reported by the server for the current filters; it drives every page-count
        /// calculation.
        /// </summary>
        int TotalCount { get; set; }

        /// <summary>
        /// Rebuilds the page bar for currentPage from TotalCount and the request's page size,
        /// showing at most PageButtonCount entries.
        /// </summary>
        private void FlushPageData(int currentPage)
        {
            PreviousVisibility = Visibility.Visible;
            NextVisibility = Visibility.Visible;
            CurrentPageText = currentPage.ToString();
            if (currentPage == 1)
            {
                PreviousVisibility = Visibility.Collapsed;
            }
            int PageCount = Convert.ToInt16(Math.Ceiling(TotalCount * 1.0 / (requestDto.PageSize) * 1.0));
            if (PageCount < 1 || currentPage == PageCount)
            {
                NextVisibility = Visibility.Collapsed;
            }
            // With 9 buttons, pageFifth is 7; for 20 pages PageLast is 20 - 7 + 1 = 14, the first
            // page of the tail window.
            int pageFifth = PageButtonCount - 2;
            int PageLast = PageCount - (PageButtonCount - 2) + 1;
            PageInfoModelList = new ObservableCollection<PageInfoModel>();
            #region 底部分页显示算法
            // With 9 pages or fewer every page gets its own button and no "..." entry appears.
            if (PageCount <= PageButtonCount)
            {
                for (int i = 1; i <= PageCount; i++)
                {
                    PageInfoModelList.Add(new PageInfoModel()
                    {
                        Content = i.ToString(),
                        IsChecked = i == currentPage,
                    });
                }
            }
            else
            {
                // Head window, for example page 3 of 20: buttons 1 to 7, a "..." of Type 2 that
                // jumps to 8, then 20, nine entries in all.
                if (currentPage <= pageFifth)
                {
                    for (int i = 1; i <= pageFifth; i++)
                    {
                        PageInfoModelList.Add(new PageInfoModel()
                        {
                            Content = i.ToString(),
                            IsChecked = i == currentPage,
                        });
                    }
                    PageInfoModelList.Add(new PageInfoModel()
                    {
                        Content = "...",
                        HidePageIndex = pageFifth + 1,
                        Type = 2
                    });
                    PageInfoModelList.Add(new PageInfoModel()
                    {
                        Content = PageCount.ToString(),
                    });
                }
                else if (currentPage >= PageLast)
                {
                    // Tail window, for example page 16 of 20: 1, a "..." of Type 1 that jumps to
                    // 13, then 14 to 20.
                    PageInfoModelList.Add(new PageInfoModel()
                    {
                        Content = "1",
                    });
                    PageInfoModelList.Add(new PageInfoModel()
                    {
                        Content = "...",
                        HidePageIndex = PageLast - 1,
                        Type = 1
                    });
                    for (int i = PageLast; i <= PageCount; i++)
                    {
                        PageInfoModelList.Add(new PageInfoModel()
                        {
                            Content = i.ToString(),
                            IsChecked = i == currentPage,
                        });
                    }
                }
                else
                {
                    // Middle window starts at the current page rather than around it: page 10 of
                    // 20 gives 1, "..." jumping to 10 - 5 = 5, pages 10 to 14, "..." jumping to
                    // 15, then 20.
                    int PageMin = currentPage;
                    int PageMax = currentPage + (PageButtonCount - 4) - 1;
                    PageInfoModelList.Add(new PageInfoModel()
                    {
                        Content = "1",
                    });
                    PageInfoModelList.Add(new PageInfoModel()
                    {
                        Content = "...",
                        HidePageIndex = PageMin - (PageButtonCount - 4),
                        Type = 1
                    });
                    for (int i = PageMin; i <= PageMax; i++)
                    {
                        PageInfoModelList.Add(new PageInfoModel()
                        {
                            Content = i.ToString(),
                            IsChecked = i == currentPage,
                        });
                    }
                    PageInfoModelList.Add(new PageInfoModel()
                    {
                        Content = "...",
                        HidePageIndex = PageMax + 1,
                        Type = 2
                    });
                    PageInfoModelList.Add(new PageInfoModel()
                    {
                        Content = PageCount.ToString(),
                    });
                }
            }
            #endregion

        }

        /// <summary>
        /// Runs only when the current page is not the last one; it resets the page size to 30
        /// rounded down to a multiple of PanelColums, for example 4 columns gives 30 - 2 = 28, and
        /// redraws the page bar.
        /// </summary>
        public void UpdateShowColumsToList()
        {
            int PageCount = Convert.ToInt16(Math.Ceiling(TotalCount * 1.0 / (requestDto.PageSize) * 1.0));
            if (requestDto.PageIndex < PageCount)
            {
                pageSize = 30;
                int mod = pageSize % PanelColums;
                pageSize -= mod;
                requestDto.PageSize = pageSize;
                FlushPageData(requestDto.PageIndex);
                if (diagramModels != null && diagramModels.Count > 0)
                {
                    // When diagramModels holds items, surplus cards are removed from the end (two
                    // for the 28 case), and a short list is topped up from the tail of
                    // diagramModels, for example 30 models with 25 cards add items 27 to 29 to
                    // reach 28.
                    if (ShareDiagramList.Count > pageSize)
                    {
                        for (int i = 0; i < mod; i++)
                        {
                            ShareDiagramList.RemoveAt(ShareDiagramList.Count - 1);
                        }
                    }
                    if (ShareDiagramList.Count < pageSize)
                    {
                        for (int i = diagramModels.Count - pageSize + ShareDiagramList.Count; i < diagramModels.Count; i++)
                        {
                            ShareDiagramList.Add(diagramModels[i]);
                        }
                    }
                }
            }
        }
        List<DiagramModel> diagramModels;
    }
}
