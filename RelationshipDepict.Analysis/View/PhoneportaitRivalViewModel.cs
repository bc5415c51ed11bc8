/*
 * Shows, for one phone number within a task, a row of call statistics for each of its contacts,
 * and lets the user filter the rows, tag them, open detail windows and export them to Excel.
 * InitParm must run before Initialized, since it supplies TaskID, PhoneNO and the numbers whose
 * rows appear disabled and pre-checked. Initialized and SearchPhoneObjectCommandExecute fetch rows
 * from RelationshipServiceProxy and keep an unfiltered copy in allPhooneInfoList. They also build
 * the place and tag checkbox lists and load custom tags through CustomTagClient. Toggling a flag
 * rebuilds PhoneInfoModelList from that copy and the fileter_* lists, and a bus subscription made
 * in the constructor is released in Dispose.
 */
using Miverio.IA.Client.Common;
using Miverio.IA.Client.Controls;
using Miverio.IA.Client.Navigation;
using Miverio.IA.Client.Windows;
using Miverio.IA.Infrastructure.Core;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using RelationshipDepict.Dto;
using RelationshipDepict.Interface;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using RelationshipDepict.Diagram;

namespace RelationshipDepict.Analysis.View
{
    /// <summary>
    /// The attribute ties this view model to PhoneportaitRivalView, so navigation can open it by
    /// its URL.
    /// </summary>
    [RegisterViewModelUrl(typeof(PhoneportaitRivalView))]
    public class PhoneportaitRivalViewModel : RsWindowBase
    {
        /// <summary>
        /// Wires every command the view binds to an Execute method. It also subscribes
        /// RefreshTagFilter to TagFilterChangeEvent, so custom tags are fetched again whenever that
        /// event is published. Dispose removes the subscription, so the bus does not keep calling a
        /// closed window.
        /// </summary>
        public PhoneportaitRivalViewModel()
        {
            this.ConfirmCommand = new DelegateCommand(this.ConfirmExecute);
            this.CancelCommand = new DelegateCommand(this.CancelExecute);
            this.SwitchPersonListShowCommand = new DelegateCommand(this.SwitchPersonListShowCommandExecute);
            this.SwitchPhoneListShowCommand = new DelegateCommand(this.SwitchPhoneListShowCommandExecute);
            this.ShowPhoneDetailsCommand = new DelegateCommand(this.ShowPhoneDetailsCommandExecute);
            this.ShowBankCardDetailsCommand = new DelegateCommand(this.ShowBankCardDetailsCommandExecute);
            this.ShowPhoneArchivesCommand = new DelegateCommand(this.ShowPhoneArchivesCommandExecute);
            this.IsCheckedAllPhoneCommand = new DelegateCommand(this.IsCheckedAllPhoneCommandExecute);
            this.IsCheckedAllPersonCommand = new DelegateCommand(this.IsCheckedAllPersonCommandExecute);
            this.IsCheckedAllBankCardCommand = new DelegateCommand(this.IsCheckedAllBankCardCommandExecute);
            this.TagFlagTypeSelectedCommand = new DelegateCommand(this.TagFlagSelectedCommandExecute);
            this.ExportPhoneObjectCommand = new DelegateCommand(this.ExportPhoneObjectCommandExecute);
            this.ResetPhoneObjectCommand = new DelegateCommand(this.ResetPhoneObjectCommandExecute);
            this.SearchPhoneObjectCommand = new DelegateCommand(this.SearchPhoneObjectCommandExecute);
            this.PhoneInnerAddTagsCommand = new DelegateCommand(this.PhoneInnerAddTagsCommandExecute);

            // RefreshTagFilter uses TaskID and Ids, which are empty until InitParm and a data load
            // have run, so an event that arrives earlier queries with no Ids.
            MessageEventBus.Instance.Subscribe(MessageTokens.TagFilterChangeEvent, this.RefreshTagFilter);
        }

        /// <summary>
        /// Task that every service call, tag query and detail-window URL in this class is scoped
        /// to; set from the "taskid" parameter.
        /// </summary>
        public string TaskID { get; set; }

        public string ObjectID { get; set; }

        /// <summary>
        /// The phone number whose contacts are listed. Initialized loads data only when it is
        /// non-empty, and it is passed as the local number to the call-detail window.
        /// </summary>
        public string PhoneNO { get; set; }

        public Action<object> ConfirmComplated;

        private ObservableCollection<ECustomTagModel> _CustomTagList;

        /// <summary>
        /// Custom tags found on the loaded rows, shown as filter checkboxes. RefreshTagFilter
        /// replaces the collection, and TagFlagSelectedCommandExecute reads each tag's IsChecked.
        /// </summary>
        public ObservableCollection<ECustomTagModel> CustomTagList
        {
            get { return _CustomTagList; }
            set
            {
                _CustomTagList = value;
                OnPropertyChanged("CustomTagList");
            }
        }

        private ObservableCollection<PhonePortraitInfoModel> _PhoneInfoModelList;

        /// <summary>
        /// Rows currently shown. The property is replaced by filtering and cleared and refilled by
        /// searching, while allPhooneInfoList holds the unfiltered rows.
        /// </summary>
        public ObservableCollection<PhonePortraitInfoModel> PhoneInfoModelList
        {
            get { return _PhoneInfoModelList; }
            set
            {
                _PhoneInfoModelList = value;
                OnPropertyChanged("PhoneInfoModelList");
            }
        }

        /// <summary>
        /// Non-empty Ids of the loaded rows, rebuilt on each load. RefreshTagFilter sends them,
        /// without duplicates, to look up the custom tags present on the rows.
        /// </summary>
        public List<string> Ids = new List<string>();

        private bool _IsShowPersonList = true;

        /// <summary>
        /// Initialized turns this off and turns IsShowBankCardList on when a phone number is given;
        /// the switch command flips it.
        /// </summary>
        public bool IsShowPersonList
        {
            get { return _IsShowPersonList; }
            set
            {
                _IsShowPersonList = value;
                this.OnPropertyChanged("IsShowPersonList");
            }
        }

        private bool _IsShowPhoneList = false;

        public bool IsShowPhoneList
        {
            get { return _IsShowPhoneList; }
            set
            {
                _IsShowPhoneList = value;
                this.OnPropertyChanged("IsShowPhoneList");
            }
        }

        private bool _IsShowBankCardList = false;

        public bool IsShowBankCardList
        {
            get { return _IsShowBankCardList; }
            set
            {
                _IsShowBankCardList = value;
                this.OnPropertyChanged("IsShowBankCardList");
            }
        }

        /// <summary>
        /// 人员或者电话
        /// </summary>
        private bool _IsPerson = true;

        /// <summary>
        /// 人员或者电话
        /// </summary>
        public bool IsPerson
        {
            get { return _IsPerson; }
            set
            {
                _IsPerson = value;
                this.OnPropertyChanged("IsPerson");
            }
        }

        /// <summary>
        /// Person IDs that mark a row as already present. Such rows get IsEnabled false and
        /// IsChecked true, and nothing shown assigns this list besides its empty default.
        /// </summary>
        public List<string> PersonIdList { get; set; } = new List<string>();

        /// <summary>
        /// Phone numbers that disable and pre-check matching rows, filled by InitParm from the
        /// "data" parameter.
        /// </summary>
        public List<string> PhoneNOList { get; set; } = new List<string>();

        public List<string> BankCardNOList { get; set; } = new List<string>();

        /// <summary>
        /// "全选"
        /// </summary>
        private bool _isCheckAll;

        /// <summary>
        /// "全选"
        /// </summary>
        public bool IsCheckAll
        {
            get { return _isCheckAll; }
            set
            {
                _isCheckAll = value;
                this.OnPropertyChanged("IsCheckAll");
            }
        }
        /// <summary>
        /// One checkbox per distinct SF value among the loaded rows, rebuilt on each load.
        /// </summary>
        private ObservableCollection<TagFlag> _OwnerShipPlaceList;

        public ObservableCollection<TagFlag> OwnerShipPlaceList
        {
            get { return _OwnerShipPlaceList; }
            set
            {
                _OwnerShipPlaceList = value;
                OnPropertyChanged("OwnerShipPlaceList");
            }
        }

        private ObservableCollection<TagFlag> _TagListt;

        /// <summary>
        /// One checkbox per distinct tag name found in the rows' TagString, split on ',' and ';'.
        /// </summary>
        public ObservableCollection<TagFlag> TagList
        {
            get { return _TagListt; }
            set
            {
                _TagListt = value;
                OnPropertyChanged("TagList");
            }
        }

        private ObservableCollection<TagFlag> _InOutAccountTypeList;

        /// <summary>
        /// Fixed pair of "出账" and "入账" flags. Checking them only affects the direction passed to
        /// the bank-card details window, not the row list.
        /// </summary>
        public ObservableCollection<TagFlag> InOutAccountTypeList
        {
            get { return _InOutAccountTypeList; }
            set
            {
                _InOutAccountTypeList = value;
                OnPropertyChanged("InOutAccountTypeList");
            }
        }

        private ObservableCollection<TagFlag> _BillAccountNameTypeList;

        public ObservableCollection<TagFlag> BillAccountNameTypeList
        {
            get { return _BillAccountNameTypeList; }
            set
            {
                _BillAccountNameTypeList = value;
                OnPropertyChanged("BillAccountNameTypeList");
            }
        }

        /// <summary>
        /// Start of the call-date range. It is seeded with the earliest FirstCallDate on first load
        /// and sent to the search and the call-detail window.
        /// </summary>
        private DateTime? _PhoneDateBeging;

        public DateTime? PhoneDateBeging
        {
            get { return _PhoneDateBeging; }
            set
            {
                _PhoneDateBeging = value;
                OnPropertyChanged("PhoneDateBeging");
            }
        }

        /// <summary>
        /// Copy of the first loaded start date, which ResetPhoneObjectCommandExecute restores.
        /// </summary>
        private DateTime? _PhoneDateBeging_First;

        private DateTime? _PhoneDateEnd;

        public DateTime? PhoneDateEnd
        {
            get { return _PhoneDateEnd; }
            set
            {
                _PhoneDateEnd = value;
                OnPropertyChanged("PhoneDateEnd");
            }
        }

        /// <summary>
        /// Copy of the first loaded end date, which ResetPhoneObjectCommandExecute restores.
        /// </summary>
        private DateTime? _PhoneDateEnd_First;

        private DateTime? _PhoneDateTimeBeging;

        /// <summary>
        /// Time-of-day bounds passed unchanged, null included, as StartTime and EndTime of the
        /// search.
        /// </summary>
        public DateTime? PhoneDateTimeBeging
        {
            get { return _PhoneDateTimeBeging; }
            set
            {
                _PhoneDateTimeBeging = value;
                OnPropertyChanged("PhoneDateTimeBeging");
            }
        }

        private DateTime? _PhoneDateTimeBeging_First;

        private DateTime? _PhoneDateTimeEnd;

        public DateTime? PhoneDateTimeEnd
        {
            get { return _PhoneDateTimeEnd; }
            set
            {
                _PhoneDateTimeEnd = value;
                OnPropertyChanged("PhoneDateTimeEnd");
            }
        }

        private DateTime? _PhoneDateTimeEnd_First;

        private int? _PhoneCountStart;

        /// <summary>
        /// Bounds for the call count. The search sends 0 for an empty bound.
        /// </summary>
        public int? PhoneCountStart
        {
            get { return _PhoneCountStart; }
            set
            {
                _PhoneCountStart = value;
                OnPropertyChanged("PhoneCountStart");
            }
        }

        private int? _PhoneCountEnd;

        public int? PhoneCountEnd
        {
            get { return _PhoneCountEnd; }
            set
            {
                _PhoneCountEnd = value;
                OnPropertyChanged("PhoneCountEnd");
            }
        }

        private DateTime? _BillDateBeging;

        /// <summary>
        /// Bill date and money bounds are read only when the bank-card details window is opened.
        /// </summary>
        public DateTime? BillDateBeging
        {
            get { return _BillDateBeging; }
            set
            {
                _BillDateBeging = value;
                OnPropertyChanged("BillDateBeging");
            }
        }

        private DateTime? _BillDateBeging_First;

        private DateTime? _BillDateEnd;

        public DateTime? BillDateEnd
        {
            get { return _BillDateEnd; }
            set
            {
                _BillDateEnd = value;
                OnPropertyChanged("BillDateEnd");
            }
        }

        private DateTime? _BillDateEnd_First;

        private decimal? _BillMoneyStart;

        public decimal? BillMoneyStart
        {
            get { return _BillMoneyStart; }
            set
            {
                _BillMoneyStart = value;
                OnPropertyChanged("BillMoneyStart");
            }
        }

        private decimal? _BillMoneyEnd;

        public decimal? BillMoneyEnd
        {
            get { return _BillMoneyEnd; }
            set
            {
                _BillMoneyEnd = value;
                OnPropertyChanged("BillMoneyEnd");
            }
        }

        /// <summary>
        /// Names of the checked place flags. A row passes this filter when its SF is in the list,
        /// and an empty list filters nothing.
        /// </summary>
        List<string> fileter_OwnerShipPlaceList = new List<string>();

        /// <summary>
        /// Names of the checked tag flags. A row passes when its TagString shares at least one name
        /// with this list.
        /// </summary>
        List<string> fileter_TagList = new List<string>();

        List<string> fileter_BillTagList = new List<string>();

        List<string> fileter_BillAccountNameTypeList = new List<string>();

        /// <summary>
        /// Checked in/out directions: 1 for "出账" and 0 for "入账". The bank-card details window gets
        /// a direction only when exactly one is present.
        /// </summary>
        List<int> fileter_InOutAccountTypeList = new List<int>();

        /// <summary>
        /// Checked custom tags, kept unique by Id. When non-empty, the server decides which rows
        /// pass.
        /// </summary>
        List<ECustomTagModel> fileter_CustomTagList = new List<ECustomTagModel>();

        /// <summary>
        /// Every row from the last load, before any filter. Each filter pass starts again from this
        /// list, so filters can be widened as well as narrowed.
        /// </summary>
        List<PhonePortraitInfoModel> allPhooneInfoList = new List<PhonePortraitInfoModel>();

        public DelegateCommand ConfirmCommand { get; set; }

        public DelegateCommand CancelCommand { get; set; }

        public DelegateCommand SwitchPersonListShowCommand { get; set; }

        public DelegateCommand SwitchPhoneListShowCommand { get; set; }

        public DelegateCommand TabChangedCommand { get; set; }

        public DelegateCommand ShowPhoneArchivesCommand { get; set; }

        public DelegateCommand ShowPersonArchivesCommand { get; set; }

        public DelegateCommand ShowPhoneDetailsCommand { get; set; }

        public DelegateCommand ShowBankCardDetailsCommand { get; set; }

        public ICommand IsCheckedAllPhoneCommand { get; set; }

        public ICommand IsCheckedAllPersonCommand { get; set; }

        public ICommand IsCheckedAllBankCardCommand { get; set; }

        public DelegateCommand TagFlagTypeSelectedCommand { get; set; }

        public DelegateCommand ExportPhoneObjectCommand { get; set; }

        public DelegateCommand ExportBillObjectCommand { get; set; }

        public DelegateCommand ResetPhoneObjectCommand { get; set; }

        public DelegateCommand ResetBillAccountObjectCommand { get; set; }

        public DelegateCommand SearchBillAccountObjectCommand { get; set; }

        public DelegateCommand SearchPhoneObjectCommand { get; set; }

        public DelegateCommand PhoneInnerAddTagsCommand { get; set; }

        /// <summary>
        /// Reads optional parameters by key and ignores missing ones. "data" may be a
        /// List&lt;string&gt; of numbers or a CurrentRelationDiagramModel, whose PhoneList is used.
        /// Whichever of the two casts succeeds sets PhoneNOList.
        /// </summary>
        public override void InitParm(Dictionary<string, object> param = null)
        {
            if (param != null)
            {
                if (param.ContainsKey("taskid"))
                {
                    this.TaskID = param["taskid"].ToString();
                }

                if (param.ContainsKey("phoneno"))
                {
                    this.PhoneNO = param["phoneno"].ToString();
                }

                if (param.ContainsKey("data"))
                {
                    var model = param["data"] as List<string>;

                    if (model != null)
                    {
                        this.PhoneNOList = model;
                    }
                }

                if (param.ContainsKey("data"))
                {
                    var model = param["data"] as CurrentRelationDiagramModel;

                    if (model != null)
                    {
                        this.PhoneNOList = model.PhoneList;
                    }
                }
            }
        }

        /// <summary>
        /// Creates empty place, tag and custom-tag collections and the fixed in/out and
        /// account-name flags. Initialized calls it before loading, so the collections exist even
        /// if the load fails or no PhoneNO is given.
        /// </summary>
        private void InitTagFlag()
        {
            this.OwnerShipPlaceList = new ObservableCollection<TagFlag>();

            this.TagList = new ObservableCollection<TagFlag>();

            this.InOutAccountTypeList = new ObservableCollection<TagFlag>();

            this.InOutAccountTypeList.Add(new TagFlag() { IsChecked = false, Name = "出账", TypeName = TagFlagType.出入账 });

            this.InOutAccountTypeList.Add(new TagFlag() { IsChecked = false, Name = "入账", TypeName = TagFlagType.出入账 });

            this.CustomTagList = new ObservableCollection<ECustomTagModel>();

            this.BillAccountNameTypeList = new ObservableCollection<TagFlag>();

            this.BillAccountNameTypeList.Add(new TagFlag() { IsChecked = false, Name = "个人账户", TypeName = TagFlagType.交易户名, Value = "1" });

            this.BillAccountNameTypeList.Add(new TagFlag() { IsChecked = false, Name = "公司账户", TypeName = TagFlagType.交易户名, Value = "2" });

            this.BillAccountNameTypeList.Add(new TagFlag() { IsChecked = false, Name = "第三方支付", TypeName = TagFlagType.交易户名, Value = "3" });

            this.BillAccountNameTypeList.Add(new TagFlag() { IsChecked = false, Name = "空", TypeName = TagFlagType.交易户名, Value = "4" });

            this.BillAccountNameTypeList.Add(new TagFlag() { IsChecked = false, Name = "其它", TypeName = TagFlagType.交易户名, Value = "5" });
        }

        /// <summary>
        /// Loads the rows for PhoneNO and builds the filter lists from them. IsBusy stays true
        /// during the load. Any exception is logged and reported in a dialog, and IsBusy is cleared
        /// after the catch, so it is reset whether the load succeeds or fails.
        /// </summary>
        public override void Initialized()
        {
            base.Initialized();

            base.IsBusy = true;

            this.PhoneInfoModelList = new ObservableCollection<PhonePortraitInfoModel>();

            this.InitTagFlag();

            try
            {
                if (!string.IsNullOrEmpty(PhoneNO))
                {
                    var temp_OwnerShipPlaceList = new List<TagFlag>();
                    var temp_TagList = new List<TagFlag>();

                    // With a phone number given, the view shows the bank-card section and treats
                    // the subject as a number. That makes ShowPhoneDetailsCommandExecute use type
                    // 3 for rows.
                    this.IsPerson = false;
                    this.IsShowPersonList = false;
                    this.IsShowPhoneList = false;
                    this.IsShowBankCardList = true;

                    this.PhoneInfoModelList = new ObservableCollection<PhonePortraitInfoModel>();

                    var dto = new PhoneRelationSearchDto();
                    dto.TaskId = this.TaskID;
                    dto.PhoneList = new List<string>() { PhoneNO };
                    List<PhoneStaticDto> phoneStaticDto = RelationshipServiceProxy.Instance.GetPhoneStatistics(dto);
                    this.Ids = new List<string>();
                    phoneStaticDto.ForEach(p =>
                    {
                        var phone = PhonePortraitInfoModel.BindToModel(p);
                        // A row whose person or number is already in PersonIdList or PhoneNOList
                        // is disabled and shown checked. Select-all skips disabled rows, so they
                        // stay checked.
                        phone.IsEnabled = !PersonIdList.Contains(p.PersonID) && !PhoneNOList.Contains(p.PhoneNo);
                        phone.IsChecked = !phone.IsEnabled;
                        this.PhoneInfoModelList.Add(phone);
                        this.allPhooneInfoList.Add(phone);

                        // A place flag is added only for the first row with a given SF, so the
                        // list has one flag per distinct value. For example, rows with SF A, A and
                        // B give two flags.
                        if (!string.IsNullOrEmpty(phone.SF))
                        {
                            var model = temp_OwnerShipPlaceList.Where(t => t.Name == phone.SF).FirstOrDefault();
                            if (model == null)
                            {
                                temp_OwnerShipPlaceList.Add(new TagFlag() { Name = phone.SF, TypeName = TagFlagType.归属地 });
                            }
                        }
                        if (!string.IsNullOrEmpty(phone.TagString))
                        {
                            // TagString may mix ',' and ';' as separators. Each piece becomes a
                            // tag flag unless one with that exact name already exists. An empty
                            // piece, as in "x,,y", also becomes a flag.
                            string[] tagAll = phone.TagString.Split(new char[] { ',', ';' });

                            foreach (var item in tagAll)
                            {
                                var tagmodel = temp_TagList.Where(t => t.Name == item).FirstOrDefault();
                                if (tagmodel == null)
                                {
                                    temp_TagList.Add(new TagFlag() { IsChecked = false, Name = item, TypeName = TagFlagType.对象标签 });

                                }
                            }
                        }

                        if (!string.IsNullOrEmpty(p.Id))
                        {
                            this.Ids.Add(p.Id);
                        }
                    });

                    // Runs after the loop because it needs the Ids just collected. LoadTags then
                    // attaches each row's tags on a background task.
                    this.RefreshTagFilter(null, new MessageEventArgs());
                    this.LoadTags(this.PhoneInfoModelList);

                    if (null != phoneStaticDto && phoneStaticDto.Count > 0)
                    {
                        // The range spans the earliest first call to the latest last call across
                        // all rows. It is saved in the _First fields so Reset can restore it after
                        // the user edits the dates.
                        this.PhoneDateBeging = phoneStaticDto.Min(p => p.FirstCallDate);
                        this.PhoneDateEnd = phoneStaticDto.Max(p => p.LastCallDate);
                        this._PhoneDateBeging_First = this.PhoneDateBeging;
                        this._PhoneDateEnd_First = this.PhoneDateEnd;
                    }

                    if (temp_OwnerShipPlaceList.Count > 0)
                    {
                        // Collections are replaced on the UI thread because the view is bound to
                        // them. A collection with no values is left as InitTagFlag created it.
                        InvokeOnUIThread(() =>
                        {
                            this.OwnerShipPlaceList = new ObservableCollection<TagFlag>(temp_OwnerShipPlaceList);
                        });
                    }

                    if (temp_TagList.Count > 0)
                    {
                        InvokeOnUIThread(() =>
                        {
                            this.TagList = new ObservableCollection<TagFlag>(temp_TagList);
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                LoggerHelper.ShowCommunicationError(ex);

                InvokeOnUIThread(() =>
                {
                    ToolDialog.ShowInfo("加载人员关系对象失败！", null);
                });
            }

            base.IsBusy = false;
        }

        #region 标签筛选

        /// <summary>
        /// Fetches the custom tags attached to any loaded row Id and merges them into one list,
        /// unique by tag Id. For example, rows carrying tags {1,2} and {2,3} give tags 1, 2 and 3.
        /// When nothing comes back, CustomTagList keeps its previous contents.
        /// </summary>
        private void RefreshTagFilter(object sender, MessageEventArgs eventArgs)
        {
            var datas = CustomTagClient.Instance.GetTagsByTagValues(this.TaskID, this.Ids.Distinct().ToList());
            List<ECustomTagModel> tags = new List<ECustomTagModel>();
            datas.ForEach(t =>
            {
                t.Tags.ForEach(p =>
                {
                    if (!tags.Any(q => q.Id == p.Id))
                    {
                        tags.Add(p.MapTo<ECustomTagModel>());
                    }
                });
            });

            if (tags.Count > 0)
            {
                tags.ForEach(t =>
                {
                    // Marks every fetched tag as enabled before it is shown.
                    t.IsEnabled = true;
                });
                InvokeOnUIThread(() =>
                {
                    this.CustomTagList = new ObservableCollection<ECustomTagModel>(tags);
                });
            }
        }

        #endregion

        /// <summary>
        /// Fetches the tags of rows that have an Id on a background task and sets TagValue and
        /// TagObject on the matching models in place. Rows without a match are left unchanged. The
        /// method returns before the tags arrive.
        /// </summary>
        private void LoadTags(IEnumerable<PhonePortraitInfoModel> models)
        {
            if (null == models) return;

            // phones is a deferred query, so it is evaluated inside the task against the models as
            // they are when the task runs.
            var phones = models.Where(t => !string.IsNullOrEmpty(t.Id));
            if (phones.Any())
            {
                Task.Factory.StartNew(() =>
                {
                    var datas = CustomTagClient.Instance.GetTagsByTagValues(this.TaskID, phones.Select(t => t.Id).ToList());

                    if (datas != null && datas.Count > 0)
                    {
                        foreach (var bank in phones)
                        {
                            // Matching is by tagValue equal to the row Id.
                            // PhoneInnerAddTagsCommandExecute later relies on the TagValue set
                            // here to record a row's earlier tags.
                            var tagInfo = datas.FirstOrDefault(t => t.tagValue == bank.Id);
                            if (null != tagInfo)
                            {
                                bank.TagValue = bank.Id;
                                bank.TagObject = new TagsModel() { Tags = new ObservableCollection<CustomTagModel>(tagInfo.Tags) };
                            }
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Confirm and Cancel both just close the window.
        /// </summary>
        private void ConfirmExecute(object obj)
        {
            this.Windowbase.Close();
        }

        private void CancelExecute(object obj)
        {
            this.Windowbase.Close();
        }

        private void SwitchPersonListShowCommandExecute(object obj)
        {
            this.IsShowPersonList = !this.IsShowPersonList;
        }

        private void SwitchPhoneListShowCommandExecute(object obj)
        {
            this.IsShowPhoneList = !this.IsShowPhoneList;
        }

        /// <summary>
        /// 打开电话档案
        /// </summary>
        /// <param name="obj">对象</param>
        private void ShowPhoneArchivesCommandExecute(object obj)
        {
            var model = obj as PhonePortraitInfoModel;

            if (null != model)
            {
                this.NavigationService.OpenWindow<RsToolWindow>(new Uri("tortavio://AddPhoneArchivesViewModel"), null, model, false);
            }
        }

        /// <summary>
        /// 查看银行卡交易详情
        /// </summary>
        private void ShowBankCardDetailsCommandExecute(object obj)
        {
            //类别
            int type = 0;
            // 人员ID1
            string personId1 = "";
            //人员ID2
            string personId2 = "";
            //银行卡1
            string bankCard1 = "";
            //银行卡2
            string bankCard2 = "";
            //开始日期
            DateTime beginDate = DateTime.MinValue;
            //结束日期
            DateTime endDate = DateTime.MinValue;
            //开始金额
            decimal start = 0;
            //结束金额
            decimal end = 0;
            //出入账方向
            int direction = -1;
            // Unset bounds keep their defaults: MinValue for dates and 0 for amounts. The end date
            // gets 59 seconds added, so an end of 10:30:00 is sent as 10:30:59.
            if (this.BillDateBeging.HasValue)
            {
                beginDate = this.BillDateBeging.Value;
            }
            if (this.BillDateEnd.HasValue)
            {
                endDate = this.BillDateEnd.Value.AddSeconds(59);
            }
            if (this.BillMoneyStart != null)
            {
                start = (decimal)this.BillMoneyStart;
            }

            if (this.BillMoneyEnd != null)
            {
                end = (decimal)this.BillMoneyEnd;
            }
            // A row argument selects type 1 and passes the row Id as the second person. With no
            // row, type stays 0 with empty IDs.
            if (obj is PhonePortraitInfoModel)
            {
                type = 1;
                personId2 = (obj as PhonePortraitInfoModel).Id;
            }

            // A direction is sent only when exactly one flag is checked. [1] gives 1 and [0] gives
            // 0, while none or both leave -1.
            if (this.fileter_InOutAccountTypeList.Count < 2 && this.fileter_InOutAccountTypeList.Count > 0)
            {
                if (fileter_InOutAccountTypeList[0] == 1)
                {
                    direction = 1;
                }
                else if (fileter_InOutAccountTypeList[0] == 0)
                {
                    direction = 0;
                }
            }

            // All values go into the query string of the navigation URI, and the dates use their
            // default string form.
            this.NavigationService.OpenWindow<RsToolWindow>(new Uri(string.Format("tortavio://ShowBankCardDetailsViewModel?type={0}&taskid={1}&personid0={2}&personid1={3}&bankcard0={4}&bankcard1={5}&begindate={6}&enddate={7}&startmoney={8}&endmoney={9}&direction={10}", type, this.TaskID, personId1, personId2, bankCard1, bankCard2, beginDate, endDate, start, end, direction)), null, null, false);
        }

        /// <summary>
        /// 全选
        /// </summary>
        /// <param name="obj">对象</param>
        private void IsCheckedAllPhoneCommandExecute(object obj)
        {
            // Only rows that are enabled follow the select-all flag. Rows disabled at load keep
            // the checked state given to them then.
            if (obj is bool)
            {
                var flag = (bool)obj;

                var list = this.PhoneInfoModelList;

                if (null == list) return;

                list.Where(T => T.IsEnabled).ToList().ForEach(T =>
                {
                    T.IsChecked = flag;
                });
            }
        }

        /// <summary>
        /// 全选
        /// </summary>
        /// <param name="obj">对象</param>
        private void IsCheckedAllPersonCommandExecute(object obj)
        {
        }

        /// <summary>
        /// 全选
        /// </summary>
        /// <param name="obj">对象</param>
        private void IsCheckedAllBankCardCommandExecute(object obj)
        {

        }

        /// <summary>
        /// Receives the selected rows. It builds one manual-tag request per row that has an Id,
        /// with empty TitleNames, then opens the tag box. When the box is confirmed, the requests,
        /// the rows' earlier tag titles and the titles chosen in the box are published together.
        /// </summary>
        private void PhoneInnerAddTagsCommandExecute(object obj)
        {
            var dataItems = obj as ObservableCollection<object>;
            if (null == dataItems) return;

            if (dataItems.Count == 0) return;

            List<ModifyApplyCustomTagModel> TagApplyModels = new List<ModifyApplyCustomTagModel>();

            Dictionary<string, List<string>> oldDic = new Dictionary<string, List<string>>();

            foreach (var item in dataItems)
            {
                var model = item as PhonePortraitInfoModel;

                if (null != model && !string.IsNullOrEmpty(model.Id))
                {
                    var tagModel = new ModifyApplyCustomTagModel();
                    tagModel.TagValue = model.Id;
                    tagModel.TitleNames = new List<string>();
                    tagModel.TitleType = ((int)TitleType.手动标签).ToString();
                    tagModel.ObjectType = (int)ObjectType.通联人;

                    TagApplyModels.Add(tagModel);

                    // Earlier titles are recorded by TagValue, which LoadTags sets only for rows
                    // with tags. For duplicate TagValues the first row seen wins, because
                    // ContainsKey skips the rest.
                    var oldTag = model.TagObject?.Tags?.Select(t => t.Title)?.ToList();

                    if (!string.IsNullOrEmpty(model.TagValue) && null != oldTag && !oldDic.ContainsKey(model.TagValue))
                    {
                        oldDic.Add(model.TagValue, oldTag);
                    }
                }
            }

            // Nothing opens when no selected item is a row with an Id.
            if (TagApplyModels.Count > 0)
            {
                NavigationService.OpenWindow<Miverio.IA.Client.Controls.Tag.View.AddTagBox>(new Uri($"tortavio://AddTagBoxModel?type={(int)RelationshipDepict.Dto.Custom.EnumOnDataTitleType.ObjectTag}&taskId={this.TaskID}"), (para) =>
                {
                    var model = para as Miverio.IA.Client.Controls.Tag.View.AddTagBoxModel;
                    if (model != null)
                    {
                        // The callback runs only if the opened window hands back an
                        // AddTagBoxModel. The data is published on TagRedoUndoEvent rather than
                        // applied here.
                        model.ConfirmComplated = (data1) =>
                        {
                            Dictionary<string, object> data = new Dictionary<string, object>();
                            data.Add("tagApplyModels", TagApplyModels);
                            data.Add("oldDic", oldDic);
                            data.Add("titlesObject", data1);
                            MessageEventBus.Instance.Publish(MessageTokens.TagRedoUndoEvent, data, new MessageEventArgs());
                        };
                    }
                }, TagApplyModels, false, false);
            }
        }

        /// <summary>
        /// Handles a toggled filter checkbox. The argument is either a TagFlag, which updates the
        /// place, tag or direction lists, or an ECustomTagModel, which updates the custom-tag list.
        /// It then rebuilds the visible rows from allPhooneInfoList using all current filters.
        /// Within a group one match is enough, and across groups a row must pass every non-empty
        /// group.
        /// </summary>
        private void TagFlagSelectedCommandExecute(object obj)
        {
            ECustomTagModel eTag = obj as ECustomTagModel;

            TagFlag tagFlag = obj as TagFlag;

            List<PhonePortraitInfoModel> tempFinal = new List<PhonePortraitInfoModel>();

            if (null != tagFlag)
            {
                switch (tagFlag.TypeName)
                {
                    case TagFlagType.归属地:
                        {
                            // Adds the name when the flag is checked and not yet listed; in every
                            // other case it removes the name.
                            if (tagFlag.IsChecked && !this.fileter_OwnerShipPlaceList.Contains(tagFlag.Name))
                            {
                                this.fileter_OwnerShipPlaceList.Add(tagFlag.Name);
                            }
                            else
                            {
                                this.fileter_OwnerShipPlaceList.Remove(tagFlag.Name);
                            }
                        }
                        break;
                    case TagFlagType.对象标签:
                        {
                            if (tagFlag.IsChecked && !this.fileter_TagList.Contains(tagFlag.Name))
                            {
                                this.fileter_TagList.Add(tagFlag.Name);
                            }
                            else
                            {
                                this.fileter_TagList.Remove(tagFlag.Name);
                            }
                        }
                        break;
                    case TagFlagType.出入账:
                        {
                            // "出账" is 1 and "入账" is 0, the codes the bank-card details take as direction.
                            int inOutType = tagFlag.Name == "出账" ? 1 : 0;
                            if (tagFlag.IsChecked && !this.fileter_InOutAccountTypeList.Contains(inOutType))
                            {
                                this.fileter_InOutAccountTypeList.Add(inOutType);
                            }
                            else
                            {
                                this.fileter_InOutAccountTypeList.Remove(inOutType);
                            }
                        }
                        break;
                    default:
                        break;
                }
            }

            //归属地
            if (this.fileter_OwnerShipPlaceList.Count > 0)
            {
                var tempLoaclSF = (from t in this.allPhooneInfoList where this.fileter_OwnerShipPlaceList.Contains(t.SF) select t).ToList();

                //标签
                if (this.fileter_TagList.Count > 0)
                {
                    var tempLocalTag = (from t in this.allPhooneInfoList
                                        where t.TagString != null && this.fileter_TagList.Intersect(t.TagString.Split(new char[] { ',', ';' }).ToList()).FirstOrDefault() != null
                                        select t).ToList();

                    tempLoaclSF = tempLoaclSF.Intersect(tempLocalTag).ToList();
                }

                tempFinal = tempLoaclSF;
            }
            else if (this.fileter_TagList.Count > 0)
            {
                tempFinal = (from t in this.allPhooneInfoList
                             where t.TagString != null && this.fileter_TagList.Intersect(t.TagString.Split(new char[] { ',', ';' }).ToList()).FirstOrDefault() != null
                             select t).ToList();
            }
            else
            {
                tempFinal = this.allPhooneInfoList;
            }

            // tempFinal is computed again here from the same two lists, and this block's outcome
            // is what reaches the custom-tag step.
            if (this.fileter_TagList.Count > 0)
            {
                var tempLocalTag = (from t in this.allPhooneInfoList
                                    where t.TagString != null && this.fileter_TagList.Intersect(t.TagString.Split(new char[] { ',', ';' }).ToList()).FirstOrDefault() != null
                                    select t).ToList();

                //归属地
                if (this.fileter_OwnerShipPlaceList.Count > 0)
                {
                    var tempLoaclSF = (from t in this.allPhooneInfoList where this.fileter_OwnerShipPlaceList.Contains(t.SF) select t).ToList();

                    tempLocalTag = tempLocalTag.Intersect(tempLoaclSF).ToList();
                }

                tempFinal = tempLocalTag;
            }
            else if (this.fileter_OwnerShipPlaceList.Count > 0)
            {
                tempFinal = (from t in this.allPhooneInfoList where this.fileter_OwnerShipPlaceList.Contains(t.SF) select t).ToList();
            }
            else
            {
                tempFinal = this.allPhooneInfoList;
            }

            // Custom tags are tracked by Id, so a second check of the same tag adds nothing and an
            // uncheck removes every entry with that Id.
            if (null != eTag)
            {
                if (eTag.IsChecked)
                {
                    if (!this.fileter_CustomTagList.Any(t => t.Id == eTag.Id))
                    {
                        this.fileter_CustomTagList.Add(eTag);
                    }
                }
                else
                {
                    this.fileter_CustomTagList.RemoveAll(t => t.Id == eTag.Id);
                }
            }

            // The server returns the Ids, among the given ones, that carry the checked custom
            // tags. The join keeps only rows whose Id is returned, so rows without an Id are
            // dropped while this filter is active.
            if (this.fileter_CustomTagList.Count > 0)
            {
                List<string> Ids = new List<string>();

                tempFinal.ForEach(t =>
                {
                    if (!string.IsNullOrEmpty(t.Id))
                    {
                        Ids.Add(t.Id);
                    }
                });

                var filteredResult = CustomTagClient.Instance.TagFilterByTagValues(this.TaskID, fileter_CustomTagList.MapToList<CustomTagModel>(), Ids.Distinct().ToList());

                tempFinal = (from phone in tempFinal
                             join keyValue in filteredResult
                               on phone.Id equals keyValue
                             select phone).ToList();
            }

            // Tags are reloaded for the remaining rows. The list is replaced on the UI thread
            // without waiting for that.
            LoadTags(tempFinal);

            BeginInvokeOnUIThread(new Action(() =>
            {
                this.PhoneInfoModelList = new ObservableCollection<PhonePortraitInfoModel>(tempFinal);
            }));
        }

        /// <summary>
        /// Unchecks the place, tag and custom-tag flags, restores the first-loaded date range,
        /// clears the count and time bounds, and then runs a full search. As a result the row list
        /// shows every row again for the restored range.
        /// </summary>
        private void ResetPhoneObjectCommandExecute(object obj)
        {
            foreach (var item in this.TagList)
            {
                item.IsChecked = false;
            }

            foreach (var item in this.OwnerShipPlaceList)
            {
                item.IsChecked = false;
            }

            foreach (var item in this.CustomTagList)
            {
                item.IsChecked = false;
            }

            this.IsCheckAll = false;

            this.PhoneDateBeging = this._PhoneDateBeging_First;
            this.PhoneDateEnd = this._PhoneDateEnd_First;

            this.PhoneCountEnd = null;
            this.PhoneCountStart = null;
            this.PhoneDateTimeBeging = null;
            this.PhoneDateTimeEnd = null;

            this.fileter_OwnerShipPlaceList.Clear();

            this.fileter_TagList.Clear();

            this.SearchPhoneObjectCommandExecute(null);
        }

        /// <summary>
        /// Clears every filter and rebuilds the rows, the place and tag flags and the custom tags
        /// from a fresh service query using the current date, count and time bounds. Unset dates
        /// are sent as MinValue and unset counts as 0. With PhoneNO null no query runs and all
        /// lists stay empty.
        /// </summary>
        private void SearchPhoneObjectCommandExecute(object obj)
        {
            this.PhoneInfoModelList.Clear();

            DateTime start = DateTime.MinValue;
            DateTime end = DateTime.MinValue;

            // Filter lists are cleared along with the flag collections being rebuilt, so the new
            // unchecked checkboxes match the empty filters.
            this.fileter_OwnerShipPlaceList.Clear();
            this.fileter_TagList.Clear();
            this.CustomTagList.Clear();
            this.fileter_CustomTagList.Clear();

            this.IsCheckAll = false;

            int countStart = 0;
            int countEnd = 0;

            if (this.PhoneDateBeging.HasValue)
            {
                start = this.PhoneDateBeging.Value;
            }

            if (this.PhoneDateEnd.HasValue)
            {
                end = this.PhoneDateEnd.Value;
            }

            if (this.PhoneCountStart.HasValue)
            {
                countStart = this.PhoneCountStart.Value;
            }

            if (this.PhoneCountEnd.HasValue)
            {
                countEnd = this.PhoneCountEnd.Value;
            }

            this.allPhooneInfoList.Clear();
            this.OwnerShipPlaceList.Clear();
            this.TagList.Clear();

            List<PhoneStaticDto> phoneStaticDto = null;
            if (this.PhoneNO != null)
            {
                var dto = new PhoneRelationSearchDto();
                dto.TaskId = this.TaskID;
                dto.PhoneList = new List<string>() { this.PhoneNO };
                dto.StartDateTime = start;
                dto.EndDateTime = end;
                dto.CountStart = countStart;
                dto.CountEnd = countEnd;
                dto.StartTime = this.PhoneDateTimeBeging;
                dto.EndTime = this.PhoneDateTimeEnd;

                phoneStaticDto = RelationshipServiceProxy.Instance.GetPhoneStatistics(dto);
            }

            var temp_OwnerShipPlaceList = new List<TagFlag>();
            var temp_TagList = new List<TagFlag>();

            this.Ids = new List<string>();

            phoneStaticDto?.ForEach(p =>
            {
                var phone = PhonePortraitInfoModel.BindToModel(p);

                if (string.IsNullOrWhiteSpace(p.PersonID))
                {
                    phone.IsEnabled = !PersonIdList.Contains(p.PersonID) && !PhoneNOList.Contains(p.PhoneNo);
                }
                else
                {
                    foreach (var item in p.PersonID.Split(','))
                    {
                        phone.IsEnabled = !PersonIdList.Contains(p.PersonID) && !PhoneNOList.Contains(p.PhoneNo);
                        if (phone.IsEnabled)
                        {
                            break;
                        }
                    }
                }

                phone.IsEnabled = !PersonIdList.Contains(p.PersonID) && !PhoneNOList.Contains(p.PhoneNo);
                // A row that is not enabled is pre-checked, as in Initialized.
                phone.IsChecked = !phone.IsEnabled;

                this.PhoneInfoModelList.Add(phone);

                this.allPhooneInfoList.Add(phone);

                if (!string.IsNullOrEmpty(phone.SF))
                {
                    var model = temp_OwnerShipPlaceList.Where(t => t.Name == phone.SF).FirstOrDefault();

                    if (model == null)
                    {
                        temp_OwnerShipPlaceList.Add(new TagFlag() { Name = phone.SF, TypeName = TagFlagType.归属地 });
                    }
                }

                if (!string.IsNullOrEmpty(phone.TagString))
                {
                    string[] tagAll = phone.TagString.Split(new char[] { ',', ';' });

                    foreach (var item in tagAll)
                    {
                        var tagmodel = temp_TagList.Where(t => t.Name == item).FirstOrDefault();
                        if (tagmodel == null)
                        {
                            temp_TagList.Add(new TagFlag() { IsChecked = false, Name = item, TypeName = TagFlagType.对象标签 });

                        }
                    }
                }

                if (!string.IsNullOrEmpty(p.Id))
                {
                    this.Ids.Add(p.Id);
                }
            });

            // The flag collections were cleared above, so with no values they stay empty rather
            // than keeping old entries.
            if (temp_OwnerShipPlaceList.Count > 0)
            {
                InvokeOnUIThread(() =>
                {
                    this.OwnerShipPlaceList = new ObservableCollection<TagFlag>(temp_OwnerShipPlaceList);
                });
            }

            if (temp_TagList.Count > 0)
            {
                InvokeOnUIThread(() =>
                {
                    this.TagList = new ObservableCollection<TagFlag>(temp_TagList);
                });
            }

            // Fetches custom tags for the new Ids; CustomTagList was cleared above, so it stays
            // empty when none come back.
            this.RefreshTagFilter(null, new MessageEventArgs());

            this.LoadTags(this.PhoneInfoModelList);
        }

        /// <summary>
        /// 查看通话详情
        /// </summary>
        private void ShowPhoneDetailsCommandExecute(object obj)
        {
            //类别
            int type = 0;
            //本机号码
            string personId1 = this.PhoneNO;
            //人员ID
            string personId2 = "";
            //对方号码
            string phoneno1 = "";
            //通话号
            string phoneno2 = "";
            //开始日期
            DateTime beginDate = DateTime.MinValue;
            //结束日期
            DateTime endDate = DateTime.MinValue;

            // The end date gets 59 seconds added, as for bill dates.
            if (this.PhoneDateBeging.HasValue)
            {
                beginDate = this.PhoneDateBeging.Value;
            }

            if (this.PhoneDateEnd.HasValue)
            {
                endDate = this.PhoneDateEnd.Value.AddSeconds(59);
            }

            if (this.PhoneCountStart != null)
            {
                var countStart = this.PhoneCountStart.Value;
            }

            if (this.PhoneCountEnd != null)
            {
                var countEnd = this.PhoneCountEnd.Value;
            }

            // A row argument gives type 2 when IsPerson is true and 3 otherwise, and uses the
            // row's number as the other party. Without a row the type stays 0.
            if (obj is PhonePortraitInfoModel)
            {
                type = this.IsPerson ? 2 : 3;
                phoneno1 = (obj as PhonePortraitInfoModel).PhoneNO;
            }

            if (type == 1)
            {
                this.NavigationService.OpenWindow<RsToolWindow>(new Uri(string.Format("tortavio://ShowPhoneDetailsViewModel?type={0}&taskid={1}&personid={2}&personid2={3}&begindate={4}&enddate={5}", type, this.TaskID, personId2, phoneno2, beginDate, endDate)), null, null, false);
            }
            else if (type == 2)
            {
                // Type 2 passes the person and the row's number. The last branch passes PhoneNO as
                // the local number and the row's number, which is empty without a row, as the
                // other number.
                this.NavigationService.OpenWindow<RsToolWindow>(new Uri(string.Format("tortavio://ShowPhoneDetailsViewModel?type={0}&taskid={1}&personid={2}&phoneno={3}&begindate={4}&enddate={5}", type, this.TaskID, personId2, phoneno1, beginDate, endDate)), null, null, false);
            }
            else
            {
                this.NavigationService.OpenWindow<RsToolWindow>(new Uri(string.Format("tortavio://ShowPhoneDetailsViewModel?type={0}&taskid={1}&phoneno={2}&phoneno2={3}&begindate={4}&enddate={5}", type, this.TaskID, personId1, phoneno1, beginDate, endDate)), null, null, false);
            }
        }

        /// <summary>
        /// 导出通话对象
        /// </summary>
        /// <param name="obj">通话对象</param>
        private void ExportPhoneObjectCommandExecute(object obj)
        {
            // Writes the grid's current items to an .xls file chosen by the user. There is one
            // header row, then one row per item with a serial number, fields and an optional icon
            // picture. Columns are then widened to fit the longest data text. Any exception,
            // including a non-grid argument, ends in a dialog and a log entry.
            try
            {
                if (obj == null)
                {
                    ToolDialog.ShowInfo("没有数据，不能导出", null);
                    return;
                }
                // The argument is expected to be the grid's DataItemCollection, with every item a
                // PhonePortraitInfoModel.
                var items = (obj as DataItemCollection).Cast<PhonePortraitInfoModel>().ToList();
                if (items == null || items.Count == 0)
                {
                    ToolDialog.ShowInfo("没有数据，不能导出", null);
                    return;
                }

                var saveFileDialog = new SaveFileDialog()
                {
                    Filter = "Excel文件|*.xls",
                };
                var dialogResult = saveFileDialog.ShowDialog();

                if (dialogResult == System.Windows.Forms.DialogResult.OK)
                {
                    var fileName = saveFileDialog.FileName;

                    var workbook = new HSSFWorkbook();
                    var sheet = workbook.CreateSheet("通话对象列表");

                    var HeaderStyle = CreateHeaderStyle(workbook);
                    var style = CreateCellStyle(workbook);
                    var backgroudstyle = CreateCellBackgroundStyle(workbook);

                    // FileMode.Create overwrites an existing file, and the using block closes the
                    // stream after workbook.Write.
                    using (var fs = new System.IO.FileStream(fileName, FileMode.Create))
                    {
                        var headers = new string[] { "序号", "实际使用人", "图片", "手机号", "标签", "归属地", "通话次数", "单次通话最大时长", "可能使用人", "最早通话时间", "最晚通话时间" };
                        var headerRow = sheet.CreateRow(0);
                        for (var i = 0; i < headers.Length; i++)
                        {
                            var cell = headerRow.CreateCell(i);
                            cell.SetCellValue(headers[i]);

                            // Widths are in 1/256 of a character. Columns 0 and 2 get 1280, five
                            // characters, and the rest get 2560, ten characters, until the fit
                            // pass below.
                            if (i == 0) sheet.SetColumnWidth(i, 1280);
                            else if (i == 2)
                            {
                                sheet.SetColumnWidth(i, 1280);
                            }
                            else
                            {
                                sheet.SetColumnWidth(i, 2560);
                            }
                            cell.CellStyle = HeaderStyle;
                        }
                        // Row heights are in 1/20 of a point, so 500 is 25 points.
                        headerRow.Height = 500;
                        int counter = 0;//行数读取
                        // Per-column maximum text length in bytes, seeded so column 1 starts at
                        // 10.
                        var cellMaxDic = new Dictionary<int, int>() { { 1, 10 } };

                        // Paths of the rendered icon files. Each icon is rendered once per export
                        // and then read again for every row that needs it.
                        string file_Phone = "";
                        string file_Tel = "";
                        string file_SpecialNumber = "";

                        items.ToList().ForEach(p =>
                       {
                           // counter is incremented first, so data starts on row 1 under the
                           // header and the first serial number is 1.
                           var row = sheet.CreateRow(++counter);
                           row.CreateCell(0).SetCellValue(counter);
                           row.CreateCell(1).SetCellValue(p.PhoneUser);
                           // Column 2 is left empty to hold the picture anchored below.
                           row.CreateCell(2);
                           row.CreateCell(3).SetCellValue(p.PhoneNO);
                           row.CreateCell(4).SetCellValue(p.TagObject?.ToString() ?? "");
                           row.CreateCell(5).SetCellValue(p.SF);
                           row.CreateCell(6).SetCellValue(p.CallsNumber);
                           row.CreateCell(7).SetCellValue(p.TalkTimeString);
                           row.CreateCell(8).SetCellValue(p.PhoneOwnerString);
                           row.CreateCell(9).SetCellValue(p.FirstCallDate.HasValue ? p.FirstCallDate.Value.ToString("yyyy-MM-dd HH:mm:ss") : "");
                           row.CreateCell(10).SetCellValue(p.LastCallDate.HasValue ? p.LastCallDate.Value.ToString("yyyy-MM-dd HH:mm:ss") : "");

                           byte[] photos = null;
                           // HMType "1", "2" or "3" selects one of three SVG icons, rendered to a
                           // 30 by 30 picture file. Any other value gets no picture.
                           if (p.HMType == "1")
                           {
                               if (string.IsNullOrEmpty(file_Phone))
                               {
                                   var svg = new SharpVectors.Converters.SvgViewbox();
                                   svg.Source = new Uri("pack://application:,,,/RelationshipDepict;component/Miverio.IA.Client.Themes/DefaultTheme/Svg/Phone.svg");
                                   file_Phone = BitmapImageHelper.ToPictureFile(svg, 30, 30);
                               }
                               if (!string.IsNullOrEmpty(file_Phone))
                               {
                                   using (FileStream fileOnDisk = new FileStream(file_Phone, System.IO.FileMode.Open))
                                   {
                                       photos = new byte[fileOnDisk.Length];
                                       fileOnDisk.Read(photos, 0, photos.Length);
                                       fileOnDisk.Close();
                                   }
                               }
                           }
                           else if (p.HMType == "2")
                           {
                               if (string.IsNullOrEmpty(file_Tel))
                               {
                                   var svg = new SharpVectors.Converters.SvgViewbox();
                                   svg.Source = new Uri("pack://application:,,,/RelationshipDepict;component/Miverio.IA.Client.Themes/DefaultTheme/Svg/Tel.svg");
                                   file_Tel = BitmapImageHelper.ToPictureFile(svg, 30, 30);
                               }
                               if (!string.IsNullOrEmpty(file_Tel))
                               {
                                   using (FileStream fileOnDisk = new FileStream(file_Tel, System.IO.FileMode.Open))
                                   {
                                       photos = new byte[fileOnDisk.Length];
                                       fileOnDisk.Read(photos, 0, photos.Length);
                                       fileOnDisk.Close();
                                   }
                               }
                           }
                           else if (p.HMType == "3")
                           {
                               if (string.IsNullOrEmpty(file_SpecialNumber))
                               {
                                   var svg = new SharpVectors.Converters.SvgViewbox();
                                   svg.Source = new Uri("pack://application:,,,/RelationshipDepict;component/Miverio.IA.Client.Themes/DefaultTheme/Svg/SpecialNumber.svg");
                                   file_SpecialNumber = BitmapImageHelper.ToPictureFile(svg, 30, 30);
                               }
                               if (!string.IsNullOrEmpty(file_SpecialNumber))
                               {
                                   using (FileStream fileOnDisk = new FileStream(file_SpecialNumber, System.IO.FileMode.Open))
                                   {
                                       photos = new byte[fileOnDisk.Length];
                                       fileOnDisk.Read(photos, 0, photos.Length);
                                       fileOnDisk.Close();
                                   }
                               }
                           }

                           if (null != photos)
                           {
                               // A row with a picture is raised to 600, that is 30 points, to fit
                               // the 30-pixel icon.
                               row.Height = 600;
                               //添加图片
                               int pictureIdx = workbook.AddPicture(photos, PictureType.PNG);
                               HSSFCreationHelper helper = (HSSFCreationHelper)workbook.GetCreationHelper();

                               HSSFPatriarch patriarch = sheet.CreateDrawingPatriarch() as HSSFPatriarch;
                               HSSFClientAnchor anchor = (HSSFClientAnchor)helper.CreateClientAnchor();
                               // Anchors the picture from column 2 of this row, with offsets 50
                               // and 15, to the start of column 3 on the next row, so it sits in
                               // the picture column.
                               anchor.SetAnchor(2, counter, 50, 15, 3, counter + 1, 0, 0);

                               patriarch.CreatePicture(anchor, pictureIdx);
                           }

                           // Only data rows are measured, so header text does not affect the
                           // fitted widths.
                           foreach (var cell in row.Cells)
                           {
                               // Length is counted in bytes of the system default encoding, so a
                               // character that takes two bytes counts as two.
                               int length = System.Text.Encoding.Default.GetByteCount(cell.ToString());
                               if (!cellMaxDic.ContainsKey(cell.ColumnIndex))
                               {
                                   cellMaxDic.Add(cell.ColumnIndex, length);
                               }
                               else if (cellMaxDic[cell.ColumnIndex] < length)
                               {
                                   cellMaxDic[cell.ColumnIndex] = length;
                               }
                               // Odd-numbered data rows get the style from
                               // CreateCellBackgroundStyle and even ones the style from
                               // CreateCellStyle.
                               if (counter % 2 != 0)
                               {
                                   cell.CellStyle = backgroudstyle;
                               }
                               else
                               {
                                   cell.CellStyle = style;
                               }
                           }
                       });

                        foreach (int IndexValues in cellMaxDic.Keys)
                        {
                            // Columns whose longest text is over five bytes get (length + 1) *
                            // 256, capped at 65000. For example, 20 bytes gives 21 * 256 = 5376.
                            // Shorter columns keep the header width.
                            if (cellMaxDic[IndexValues] > 5)
                            {
                                int length = (cellMaxDic[IndexValues] + 1) * 256;
                                if (length > 65000)
                                {
                                    length = 65000;
                                }
                                sheet.SetColumnWidth(IndexValues, length);
                            }
                        }

                        workbook.Write(fs);
                    }

                    ToolDialog.ShowInfo("文件导出成功", null);
                }
            }
            catch (Exception ex)
            {
                // A message containing the file-in-use text gets its own notice. Every other
                // failure shows a generic export error, and both are logged.
                if (ex.Message.IndexOf("正由另一进程使用，因此该进程无法访问此文件") != -1)
                {
                    ToolDialog.ShowInfo("文件已被打开,无法导出!", null);
                }
                else
                {
                    ToolDialog.ShowInfo("导出异常!", null);
                }
                ExceptionHelper.CatchAndLog(ex);
            }
        }

        /// <summary>
        /// Centered both ways, with thin RoyalBlue borders on all four sides.
        /// </summary>
        private static HSSFCellStyle CreateCellBackgroundStyle(HSSFWorkbook workbook)
        {
            HSSFCellStyle newstyle = (HSSFCellStyle)workbook.CreateCellStyle();
            newstyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
            newstyle.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
            newstyle.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
            newstyle.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;
            newstyle.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
            newstyle.BottomBorderColor = NPOI.HSSF.Util.HSSFColor.RoyalBlue.Index;
            newstyle.LeftBorderColor = NPOI.HSSF.Util.HSSFColor.RoyalBlue.Index;
            newstyle.RightBorderColor = NPOI.HSSF.Util.HSSFColor.RoyalBlue.Index;
            newstyle.TopBorderColor = NPOI.HSSF.Util.HSSFColor.RoyalBlue.Index;
            newstyle.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Center;
            return newstyle;
        }

        /// <summary>
        /// Centered both ways, with thin RoyalBlue borders on all four sides.
        /// </summary>
        private static HSSFCellStyle CreateCellStyle(HSSFWorkbook workbook)
        {
            HSSFCellStyle style = (HSSFCellStyle)workbook.CreateCellStyle();
            style.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
            style.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Center;
            style.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
            style.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
            style.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;
            style.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
            style.BottomBorderColor = NPOI.HSSF.Util.HSSFColor.RoyalBlue.Index;
            style.LeftBorderColor = NPOI.HSSF.Util.HSSFColor.RoyalBlue.Index;
            style.RightBorderColor = NPOI.HSSF.Util.HSSFColor.RoyalBlue.Index;
            style.TopBorderColor = NPOI.HSSF.Util.HSSFColor.RoyalBlue.Index;
            return style;
        }

        /// <summary>
        /// Header style: centered, filled with palette color 44, with thin RoyalBlue borders and a
        /// bold font.
        /// </summary>
        private static HSSFCellStyle CreateHeaderStyle(HSSFWorkbook workbook)
        {
            HSSFCellStyle style = (HSSFCellStyle)workbook.CreateCellStyle();
            style.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
            style.VerticalAlignment = NPOI.SS.UserModel.VerticalAlignment.Center;
            style.FillForegroundColor = 44;
            style.FillPattern = FillPattern.SolidForeground;
            var headerFont = workbook.CreateFont();
            // Font height is in 1/20 of a point, so 14 * 14 = 196 gives 9.8 points.
            headerFont.FontHeight = 14 * 14;
            style.BorderBottom = NPOI.SS.UserModel.BorderStyle.Thin;
            style.BorderLeft = NPOI.SS.UserModel.BorderStyle.Thin;
            style.BorderRight = NPOI.SS.UserModel.BorderStyle.Thin;
            style.BorderTop = NPOI.SS.UserModel.BorderStyle.Thin;
            style.BottomBorderColor = NPOI.HSSF.Util.HSSFColor.RoyalBlue.Index;
            style.LeftBorderColor = NPOI.HSSF.Util.HSSFColor.RoyalBlue.Index;
            style.RightBorderColor = NPOI.HSSF.Util.HSSFColor.RoyalBlue.Index;
            style.TopBorderColor = NPOI.HSSF.Util.HSSFColor.RoyalBlue.Index;
            headerFont.IsBold = true;
            style.SetFont(headerFont);
            return style;
        }

        /// <summary>
        /// 重写窗体关闭
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Releases the subscription made in the constructor before the base dispose runs.
            MessageEventBus.Instance.UnSubscribe(MessageTokens.TagFilterChangeEvent, this.RefreshTagFilter);

            base.Dispose(disposing);
        }
    }
}
