/*
 * Shows a searchable, checkable list of a task's people and appends the checked ones to a list the
 * caller supplies. InitParm reads options and the caller's list from the parameter dictionary.
 * Initialized fetches the task's people from the service through an asynchronous proxy.
 * GetPersonComplated merges them with locally cached people, drops anyone already selected, and
 * publishes the result on the UI thread. Each row is a SelectType wrapper whose IsChecked and
 * Visibility drive selection and keyword filtering. ConfirmCommand copies checked rows into the
 * caller's list, as PersonDto or PersonInfoModel depending on which list type was passed.
 */
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Miverio.IA.Client.Windows.Proxy;
using RelationshipDepict.Diagram.Object;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;


namespace RelationshipDepict.Diagram.Archives
{
    /// <summary>
    /// SelectPersonView.xaml 的交互逻辑
    /// </summary>
    public partial class SelectPersonView : UserControl
    {
        public SelectPersonView()
        {
            InitializeComponent();
        }

        private void ListBox_Loaded(object sender, RoutedEventArgs e)
        {
            ListBox lsb = sender as ListBox;
            bool flag = true;
            // The Tag holds a "true"/"false" text. Only a parsed false switches the list to single
            // selection; any other text leaves the current mode.
            if (bool.TryParse(lsb.Tag.ToString(), out flag))
            {
                if (!flag)
                {
                    lsb.SelectionMode = SelectionMode.Single;
                }
            }
        }
    }

    [RegisterViewModelUrlAttribute(typeof(SelectPersonView), "SelectPersonViewModel")]
    public class SelectPersonViewModel : RsWindowBase
    {
        /// <summary>
        /// 名称验证事件
        ///     参数：string 名称
        ///     返回：bool 验证是否通过
        /// </summary>
        public Func<string, bool> ValidateNameEvent;

        /// <summary>
        /// 任务ID
        /// </summary>
        public string TaskId { get; set; }

        /// <summary>
        /// 来源类型
        /// </summary>
        public string SourceType { get; set; }

        /// <summary>
        /// When true, GetPersonComplated starts from every PersonInfoModel in ModelContainer and
        /// adds only server people not already cached. When false, the list comes from the server
        /// result alone.
        /// </summary>
        public bool IsLocalCache = true;

        private bool isSelectedMult=true;

        public bool IsSelectedMult
        {
            get { return isSelectedMult; }
            set { isSelectedMult = value; }
        }
        /// <summary>
        /// 全选
        /// </summary>
        private bool _isSelectAll;
        /// <summary>
        /// Setting this checks or unchecks every row, including rows hidden by the keyword filter,
        /// so ConfirmExecute takes those too.
        /// </summary>
        public bool IsSelectAll
        {
            get { return _isSelectAll; }
            set
            {
                _isSelectAll = value;
                OnPropertyChanged("IsSelectAll");
                if (PersonModelList != null)
                {
                    foreach (SelectType<PersonInfoModel> i in this.PersonModelList)
                    {
                        i.IsChecked = value;
                    }
                }
            }
        }

        private ObservableCollection<SelectType<PersonInfoModel>> _PersonModelList;
        /// <summary>
        /// 选人列表
        /// </summary>
        public ObservableCollection<SelectType<PersonInfoModel>> PersonModelList
        {
            get { return _PersonModelList; }
            set
            {
                _PersonModelList = value;
                OnPropertyChanged("PersonModelList");
            }
        }

        private ObservableCollection<PersonInfoModel> _SelectedPersonList;
        /// <summary>
        /// 已选人员列表
        /// </summary>
        public ObservableCollection<PersonInfoModel> SelectedPersonList
        {
            get { return _SelectedPersonList; }
            set
            {
                _SelectedPersonList = value;
                OnPropertyChanged("SelectedPersonList");
            }
        }

        /// <summary>
        /// 已选人员列表（分析界面传入的 PersonDto 列表）
        /// </summary>
        public ObservableCollection<PersonDto> SelectedPersonDtoList { get; set; }

        private string _Keyword;
        /// <summary>
        /// 查询关键字
        /// </summary>
        public string Keyword
        {
            get { return _Keyword; }
            set
            {
                _Keyword = value;
                OnPropertyChanged("Keyword");
                // Every change to Keyword re-runs the filter at once, including the change made by
                // ClearSearchTextCommand.
                SearchPersonCommandExecute(null);
            }
        }

        public SelectPersonViewModel()
        {
            this.Width = 370;
            this.Height = 520;
            CancelCommand = new Telerik.Windows.Controls.DelegateCommand((obj) => CancelExecute(obj));
            ConfirmCommand = new Telerik.Windows.Controls.DelegateCommand((obj) => ConfirmExecute(obj));
            SearchPersonCommand = new Telerik.Windows.Controls.DelegateCommand((obj) => SearchPersonCommandExecute(obj));
            ClearSearchTextCommand = new Telerik.Windows.Controls.DelegateCommand((obj) => ClearSearchTextCommandExecute(obj));
        }

        /// <summary>
        /// 初始参数
        /// </summary>
        /// <param name="param"></param>
        public override void InitParm(Dictionary<string, object> param = null)
        {
            if (param != null)
            {
                if (param.ContainsKey("taskid"))
                {
                    this.TaskId = param["taskid"].ToString();
                }

                if (param.ContainsKey("sourcetype"))
                {
                    this.SourceType = param["sourcetype"].ToString();
                }

                if (param.ContainsKey("localcache")) {
                    // TryParse writes false when parsing fails, so an unparsable value turns
                    // IsLocalCache off.
                    bool.TryParse(param["localcache"].ToString(), out IsLocalCache);
                }

                if (param.ContainsKey("selectedmult"))
                {
                    // Likewise, an unparsable value sets isSelectedMult to false.
                    bool.TryParse(param["selectedmult"].ToString(), out this.isSelectedMult);
                }

                if (param.ContainsKey("data") && param["data"] != null)
                {
                    // The caller's list: Confirm appends the chosen people to this same instance.
                    // The analysis screens hand a list of PersonDto and read the people from it.
                    this.SelectedPersonList = param["data"] as ObservableCollection<PersonInfoModel>;
                    // At most one of the two casts succeeds, so the other property stays null.
                    // ConfirmExecute writes to SelectedPersonDtoList whenever it is set.
                    this.SelectedPersonDtoList = param["data"] as ObservableCollection<PersonDto>;
                }
            }
            this.Name = "选择人员";
            // The list starts empty, so the search and confirm commands have a collection to walk
            // before the fetch finishes. GetPersonComplated replaces it later.
            this.PersonModelList = new ObservableCollection<SelectType<PersonInfoModel>>();
        }

        public override void Initialized()
        {
            base.Initialized();
            if (!string.IsNullOrEmpty(this.TaskId))
            {
                // Without a TaskId nothing is fetched and the list stays empty. IsBusy is cleared
                // at the end of GetPersonComplated.
                this.IsBusy = true;
                var proxy = Miverio.IA.Client.Windows.Proxy.ProxyFactory.CreateAsyncProxy<List<PersonDto>>();
                proxy.BeginInvoke(() =>
                {
                    return RelationshipServiceProxy.Instance.GetPersonList(this.TaskId);
                }, GetPersonComplated);
            }
        }

        private void GetPersonComplated(IAsyncResult ar, ProxyAsync<List<PersonDto>>.AsyncTask fun)
        {
            try
            {
                // Any exception from ending the call or building the list goes to the catch below.
                // A null result leaves PersonModelList as it was.
                var sciences = fun.EndInvoke(ar);
                ar.AsyncWaitHandle.Close();
                if (sciences != null)
                {
                    List<PersonInfoModel> cacheList = new List<PersonInfoModel>();
                    if (IsLocalCache)
                    { // true：会取本地缓存数据，false：本地已有数据，需添加新数据，服务器上的数据可能存在重复
                        cacheList = ModelContainer.Current.GetAllObject<PersonInfoModel>(true).ToList();
                    }

                    #region 去除已删除、已选择人员

                    // Removal by Id happens only when the caller passed a PersonInfoModel list.
                    // With a PersonDto list, SelectedPersonList is null and no one is removed.
                    if (this.SelectedPersonList != null)
                    {
                        List<string> personIdList = this.SelectedPersonList.Select(p => p.Id).ToList();
                        sciences.RemoveAll(p => personIdList.Contains(p.Id));
                        cacheList.RemoveAll(p => personIdList.Contains(p.Id));
                    }
                    #endregion 去除已删除、已选择人员


                    // Cached people come first, then server people whose Id is not in the cache.
                    // Example: cache {A, B}, selected {B}, server {B, C}; after removal the cache
                    // is {A} and the server result is {C}, so the list is A, C.
                    List<SelectType<PersonInfoModel>> personModelList = new List<SelectType<PersonInfoModel>>(cacheList.Select(T => new SelectType<PersonInfoModel>(T)));

                    // The server rows are added and the list is assigned on the UI thread, because
                    // assigning PersonModelList raises a property change for the view.
                    this.BeginInvokeOnUIThread(() =>
                    {
                        sciences.ForEach(p =>
                        {
                            if (!cacheList.Exists(c => c.Id == p.Id))
                            {
                                PersonInfoModel model = new PersonInfoModel();
                                model.MapToModel(p);
                                personModelList.Add(new SelectType<PersonInfoModel>(model));
                            }
                        });
                        this.PersonModelList = new ObservableCollection<SelectType<PersonInfoModel>>(personModelList);
                    });
                }
            }
            catch (Exception err)
            {
                if (string.IsNullOrWhiteSpace(err.Message))
                {
                    ExceptionHelper.Show(err);
                }
                else
                {
                    ExceptionHelper.Show(err, "获取人员列表失败！");
                }
            }
            // IsBusy is cleared after both success and failure. This runs on the callback's
            // thread, possibly before the UI-thread assignment above has run.
            this.IsBusy = false;
        }

        public Telerik.Windows.Controls.DelegateCommand ConfirmCommand { get; set; }
        public Telerik.Windows.Controls.DelegateCommand CancelCommand { get; set; }
        public Telerik.Windows.Controls.DelegateCommand SearchPersonCommand { get; set; }
        public Telerik.Windows.Controls.DelegateCommand SingleSelectCommand { get; set; }
        public Telerik.Windows.Controls.DelegateCommand ClearSearchTextCommand { get; set; }

        private void ConfirmExecute(object obj)
        {
            #region 验证
            // When the list is null or empty, no prompt is shown and the window closes with
            // nothing added.
            if (this.PersonModelList != null && this.PersonModelList.Count > 0)
            {
                if (this.PersonModelList.Count(p => p.IsChecked) == 0)
                {
                    ToolDialog.ShowInfo("请选择一个人员！");
                    return;
                }


                // Every checked row counts, even one collapsed by the filter. Duty is cleared on
                // the row's own model before it is converted or added.
                foreach (SelectType<PersonInfoModel> person in this.PersonModelList.Where(T => T.IsChecked))
                {
                    person.Content.Duty = string.Empty;
                    // The PersonDto list takes precedence whenever it is present; otherwise the
                    // model itself goes into SelectedPersonList.
                    if (this.SelectedPersonDtoList != null)
                    {
                        this.SelectedPersonDtoList.Add(person.Content.MapToDto());
                        continue;
                    }
                    this.SelectedPersonList.Add(person.Content);
                }
            }
            #endregion 验证
            this.Windowbase.Close();
        }

        private void CancelExecute(object obj)
        {
            this.Windowbase.Close();
        }

        private void SearchPersonCommandExecute(object obj)
        {
            // A null keyword leaves visibility untouched. Otherwise every row is shown again
            // first, so an earlier filter does not stick. Then rows whose DisplayName does not
            // contain the trimmed keyword are collapsed, and Contains is case-sensitive.
            if (this._Keyword != null)
            {
                this.PersonModelList.ToList().ForEach(p =>
                {
                    p.Visibility = Visibility.Visible;
                });
                // The trim writes the backing field directly, so no property change is raised and
                // the search does not run again.
                this._Keyword = this._Keyword.Trim();
                if (this._Keyword.Length > 0)
                {
                    this.PersonModelList.Where(p => !p.Content.DisplayName.Contains(this._Keyword)).ToList().ForEach(p =>
                    {
                        p.Visibility = Visibility.Collapsed;
                    });
                }
            }
        }

        private void ClearSearchTextCommandExecute(object obj)
        {
            this.Keyword = string.Empty;
        }
    }

    /// <summary>
    /// Wraps a model with a check state and a visibility for a list row. Visibility starts as
    /// Visible, the enum's default value.
    /// </summary>
    public class SelectType<Model> : Telerik.Windows.Controls.ViewModelBase where Model : class
    {
        public SelectType(Model model)
        {
            this.Content = model;
        }

        private bool _IsChecked;

        public bool IsChecked
        {
            get { return this._IsChecked; }
            set
            {
                this._IsChecked = value;
                this.OnPropertyChanged("IsChecked");
            }
        }

        private Visibility visibility;
        public Visibility Visibility
        {
            get { return this.visibility; }
            set
            {
                this.visibility = value;
                this.OnPropertyChanged("Visibility");
            }
        }

        public Model Content { get; set; }
    }

}
